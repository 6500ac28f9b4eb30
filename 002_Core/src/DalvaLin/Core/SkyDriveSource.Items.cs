using System;
using System.Collections.Generic;
using System.IO;
using DalvaLin.Common;

namespace DalvaLin.Core
{
    /// <summary>
    /// SkyDrive is not a migration source yet: like SkyDriveItem, its items can't be listed or read.
    /// </summary>
    public partial class SkyDriveSource
    {
        public IEnumerable<DataItem> EnumerateItems(bool distributed)
        {
            throw new NotSupportedException();
        }

        public Stream GetDataItemContent(string uri)
        {
            throw new NotSupportedException();
        }
    }
}
