namespace PelneVan.Applications.Pxrite.Model
{
    /// <summary>
    /// パレットを参照するオブジェクトを表現します。
    /// </summary>
    public interface IHasPalette
    {
    }
}
