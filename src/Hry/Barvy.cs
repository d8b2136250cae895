namespace Projekt.Hry
{
    /// <summary>
    /// Barvy tisku
    /// </summary>
    public enum Barvy
    {
        Barevně,
        Černobíle
    }
}
