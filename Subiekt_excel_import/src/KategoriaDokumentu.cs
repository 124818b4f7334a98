/// <summary>
/// Pairs ID with Nazwa, defaulting to ID -1 and an empty Nazwa when built without arguments.
/// </summary>
public class KategoriaDokumentu
{
    public int ID { get; set; }
    public string Nazwa { get; set; }

    public KategoriaDokumentu()
    {
        this.ID = -1;
        this.Nazwa = "";
    }

    public KategoriaDokumentu(int id, string nazwa)
    {
        this.ID = id;
        this.Nazwa = nazwa;
    }
}
