namespace Projekt.Třídy
{
    /// <summary>
    /// Úplnost textů jazyka, Doplněné po doplnění z jiného jazyka
    /// </summary>
    public enum StavTextů
    {
        Úplné,
        Neúplné,
        DoplněnéÚplné,
        DoplněnéNeúplné
    }
}
