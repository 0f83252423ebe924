namespace Jalsano.Framework
{
    public static class Globals
    {
        /// <summary>
        /// Bank ids as stored with the challans. The numbers of UnionBank, UCO, KarurVysya, CBI,
        /// AndhraBank, Syndicate, CORPBANK, JandK and BOM are fixed by the page's own calls.
        /// </summary>
        public enum Banks
        {
            UnionBank = 1,
            SBP = 2,
            UCO = 3,
            CB = 4,
            UnitedBank = 5,
            KarurVysya = 6,
            CBI = 7,
            AndhraBank = 8,
            OBC = 9,
            TMB = 10,
            Syndicate = 11,
            UBI = 12,
            IndusIndBank = 13,
            CORPBANK = 14,
            JandK = 15,
            BOM = 17
        }
    }

    public enum EditForm_Section
    {
        EFS_Deductee_Details = 1
    }

    public enum Challan_Details
    {
        Section_Id = 1
    }
}
