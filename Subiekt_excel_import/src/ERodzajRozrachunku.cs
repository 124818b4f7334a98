namespace Subiekt_excel_import
{
    /// <summary>
    /// Typ rozrachunku: należność (od kontrahenta) albo zobowiązanie (wobec kontrahenta)
    /// </summary>
    public enum ERodzajRozrachunku { Naleznosc, Zobowiazanie };
}
