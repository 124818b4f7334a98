/// <summary>
/// Pairs Symbol with Id; private setters keep both fixed after construction.
/// </summary>
public class Magazyn
{
    public string Symbol { get; private set; }
    public int Id { get; private set; }

    public Magazyn(string symbol, int id)
    {
        this.Symbol = symbol;
        this.Id = id;
    }
}
