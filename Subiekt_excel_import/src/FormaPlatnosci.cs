/// <summary>
/// Holds ID, Nazwa and an integer Termin, all filled by the constructor and publicly settable
/// afterwards.
/// </summary>
public class FormaPlatnosci
{
    public int ID { get; set; }
    public string Nazwa { get; set; }
    public int Termin { get; set; }

    public FormaPlatnosci(int id, string nazwa, int termin)
    {
        this.ID      = id;
        this.Nazwa   = nazwa;
        this.Termin  = termin;
    }
}
