namespace PelneVan.Applications.Pxrite.Model
{
    /// <summary>
    /// プロジェクトのドキュメントを表現します。
    /// </summary>
    public interface IProjectDocument
    {
    }
}
