/*
 * Extends ToolbarGridForm. Button setup runs the local hook before the global one, and both are
 * empty virtual methods for subclasses to fill. Form initialization checks the application version
 * after the base setup. The status bar gains a right-aligned item that shows
 * appManager.CurrentVersion.
 */
using System.Windows.Forms;
using DevExpress.XtraBars;
namespace TORRITIX
{
    public class MainForm : ToolbarGridForm
    {


        protected override void InitializeButtons()
        {
            InitializeLocalButtons();
            InitializeGlobalButtons();
        }
        protected virtual void InitializeLocalButtons()
        {
        }
        protected virtual void InitializeGlobalButtons()
        {
        }
        public override void InitializeForm()
        {
            base.InitializeForm();
            // Runs after base.InitializeForm so that the check sees a fully initialized form.
            appManager.CheckAppVersion();
        }

        protected override void InitializeStatusBar()
        {
            base.InitializeStatusBar();

            BarStaticItem vitext = new BarStaticItem();
            vitext.Alignment = BarItemLinkAlignment.Right;
            vitext.Caption = "";
            vitext.Id = 2;
            vitext.Name = "versionText";

            vitext.Caption = appManager.CurrentVersion;
            statusBar.AddItems(new BarItem[] { vitext });
        }
    }
}
