/*
 * Report whose bands and labels are all set up by InitializeComponent.
 */
namespace TORRITIX
{
    public partial class XtraReport1 : DevExpress.XtraReports.UI.XtraReport
    {
        public XtraReport1()
        {
            InitializeComponent();
        }
    }
}
