/*
 * Holds the outcome of migrating one item: its identity, size and owner, the destination's id for
 * it, the status and any exception, the item and absolute elapsed times, and the checksum.
 */
using System;

namespace DalvaLin.Common
{
    public sealed class ItemMigrationResult
    {
        public long ItemId { get; set; }
        public string ItemName { get; set; }
        public long ItemSize { get; set; }
        public string ItemOwner { get; set; }
        public string ItemURI { get; set; }
        public bool IsDirectory { get; set; }
        public string DestThirdPartyId { get; set; }
        public ItemStatus Status { get; set; }
        public Exception Exception { get; set; }
        public double ItemElapsedTime { get; set; }
        public double AbsoluteElapsedTime { get; set; }
        public string Checksum { get; set; }
    }
}
