namespace Projekt.Hry
{
    /// <summary>
    /// Stav hry, který se vykreslí k tisku
    /// </summary>
    public enum StavSudoku
    {
        NováHra,
        AktuálníHra,
        VyřešenáHra,
        MaléŘešení
    }
}
