namespace TORRITIX
{
    /// <summary>
    /// One column of a TableModel: CheckDB creates it in the step of its dataVersion, and
    /// GetCommandText lists it unless it is excluded from the view.
    /// </summary>
    public class ColumnModel
    {
        public string name { get; set; }
        public string caption { get; set; }
        public string type { get; set; }
        public string constraint { get; set; }
        public long dataVersion { get; set; }
        public bool excludeFromView { get; set; }
    }
}
