using System.Windows;

namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// Pxrite のアプリケーションを表現します。
    /// </summary>
    public partial class App : Application
    {
    }
}
