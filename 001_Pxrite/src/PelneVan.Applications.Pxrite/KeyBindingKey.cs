/*
 * Lists the keys a tool can be bound to: None, the digit keys, the letters and the OEM punctuation
 * keys.
 */
namespace PelneVan.Applications.Pxrite
{
    /// <summary>
    /// ツールに割り当てるキーを表します。
    /// </summary>
    public enum KeyBindingKey
    {
        None = 0,
        D0, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Oem1, OemPlus, OemComma, OemMinus, OemPeriod, Oem2, Oem3, Oem4, Oem5, Oem6, Oem7, Oem8, Oem102,
    }
}
