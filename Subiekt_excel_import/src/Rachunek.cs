/// <summary>
/// Holds ID, Nazwa, Waluta and a Podstawowy flag; neither constructor sets Waluta, so it stays null
/// until assigned.
/// </summary>
public class Rachunek
{
    public int ID { get; set; }
    public string Nazwa { get; set; }
    public string Waluta { get; set; }
    public bool Podstawowy { get; set; }

    public Rachunek(int id, string nazwa)
    {
        this.ID = id;
        this.Nazwa = nazwa;
        // Without the flag argument, Podstawowy is false.
        this.Podstawowy = false;
    }

    public Rachunek(int id, string nazwa, bool podstawowy)
    {
        this.ID = id;
        this.Nazwa = nazwa;
        this.Podstawowy = podstawowy;
    }
}
