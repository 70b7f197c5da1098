namespace BxLib.DataAccess
{
    /// <summary>Short names of the data types of fields (BxDataType).</summary>
    public static class Dat
    {
        public const BxDataType ttDATE = BxDataType.Date;
    }
}
