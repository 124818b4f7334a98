/// <summary>
/// Pairs ID with Nazwa; the parameterless constructor gives ID -1 and an empty Nazwa as defaults.
/// </summary>
public class GrupaKh
{
    public int ID { get; set; }
    public string Nazwa { get; set; }

    public GrupaKh()
    {
        this.ID = -1;
        this.Nazwa = "";
    }

    public GrupaKh(int id, string nazwa)
    {
        this.ID = id;
        this.Nazwa = nazwa;
    }
}
