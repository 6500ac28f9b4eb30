/*
 * Declares a SkyDrive item type that is never a Google document and throws NotSupportedException
 * when asked for a checksum or to be stored.
 */
using System;

namespace DalvaLin.Common
{
    public class SkyDriveItem : DataItem
    {
        public SkyDriveItem()
        {
        }

        public override bool IsGoogleDoc
        {
            get { return false; }
        }

        public override string GetDataItemChecksum()
        {
            throw new NotSupportedException();
        }

        public override void StoreDataItem(IMigrationDao dao)
        {
            throw new NotSupportedException();
        }
    }
}
