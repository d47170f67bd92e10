namespace TORRITIX
{
    /// <summary>
    /// A lookup list for an editor: RefreshData runs CommandText on ConnectionString and hands the
    /// resulting DataTable to BindingInfo.
    /// </summary>
    public class EditorDataSource
    {
        public string ConnectionString { get; set; }
        public string CommandText { get; set; }
        public BindingInfo BindingInfo { get; set; }
    }
}
