// Stand-in for DevExpress (not served by any registry): the base types shared by the grid, the tree,
// the editors and the bars. Only the members TORRITIX calls, built on WinForms.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public enum FormatType { None, Numeric, DateTime, Custom }

    /// <summary>How a value is turned into display text.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";

        public string Format(object value)
        {
            if (value == null || value == DBNull.Value) return "";
            if (FormatType != FormatType.None && !string.IsNullOrEmpty(FormatString) && value is IFormattable f)
                return f.ToString(FormatString, null).Trim();
            return value.ToString();
        }
    }

    /// <summary>Font and colours of a drawn element.</summary>
    public class AppearanceObject
    {
        public Font Font { get; set; } = Control.DefaultFont;
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.Empty;

        public void DrawString(Drawing.GraphicsCache cache, string text, Rectangle bounds)
        {
            using (var brush = new SolidBrush(ForeColor))
                cache.Graphics.DrawString(text, Font, brush, bounds);
        }
    }
}

namespace DevExpress.Utils.Drawing
{
    public class GraphicsCache
    {
        public GraphicsCache(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Editor settings that a grid or tree column uses for its cells.</summary>
    public class RepositoryItem : System.ComponentModel.ISupportInitialize
    {
        public string Name { get; set; } = "";
        public bool ReadOnly { get; set; }
        public bool AutoHeight { get; set; } = true;
        public DevExpress.Utils.FormatInfo DisplayFormat { get; } = new DevExpress.Utils.FormatInfo();

        /// <summary>The text a cell shows for this value.</summary>
        public virtual string GetDisplayText(object value) => DisplayFormat.Format(value);

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public RepositoryItem this[string name]
        {
            get
            {
                foreach (RepositoryItem item in this)
                    if (item.Name == name) return item;
                return null;
            }
        }
    }
}
