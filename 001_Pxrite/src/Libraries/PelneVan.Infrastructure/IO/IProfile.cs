namespace PelneVan.IO
{
    /// <summary>
    /// プロファイルとして振る舞うクラスのためのインターフェイスです。
    /// </summary>
    public interface IProfile
    {
        /// <summary>
        /// 値を取得、あるいは設定します。
        /// </summary>
        string this[string key] { get; set; }
    }
}
