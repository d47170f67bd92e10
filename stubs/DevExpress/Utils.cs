// Stand-in for DevExpress (not served by any registry): TORRITIX's files name these namespaces in
// using lines but call none of their types, so each holds only an internal marker that makes the
// namespace exist.
namespace DevExpress.Data
{
    internal static class NamespaceMarker { }
}

namespace DevExpress.Utils.Menu
{
    internal static class NamespaceMarker { }
}

namespace DevExpress.XtraEditors.Container
{
    internal static class NamespaceMarker { }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    internal static class NamespaceMarker { }
}

namespace DevExpress.XtraTab
{
    internal static class NamespaceMarker { }
}
