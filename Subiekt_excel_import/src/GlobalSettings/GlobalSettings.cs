/*
 * Declares the option enums and one static class whose public static fields hold import settings
 * for the whole process. Every field is static and writable with no locking or checks, so each
 * reader sees the last value written. The fields therefore need to be set before the import code
 * reads them.
 */
using System;

namespace GlobalSettings;

/// <summary>
/// Members take implicit values from 0 in declaration order, so inserting or reordering members
/// changes any stored integer form of these options.
/// </summary>
public enum ENEXOrozpoznajKhPo { Symbol, Nazwa, Ulica, NIP, NIPUE };
public enum EGTrozpoznajKhPo { Symbol, Nazwa, Ulica, NIP, Email };
public enum ENEXOrozpoznajTwPo { Symbol, NazwaTowaru, KodKreskowyPodstJM, SymbolDostawcy };
public enum EGTrozpoznajTwPo { Symbol, NazwaTowaru, KodKreskowy, SymbolDostawcy, OpisTowaru, UwagiTowaru, AdresWWWtowaru, PwSTD };

public enum EgdyNieznalezionoTw { DodajAutomatycznie, DodajRecznie };
public enum EgdyNieznalezionoKh { DodajAutomatycznie, DodajRecznie };

public enum Efirma { Makro, Comarch_Optima, ABC_Data, ABC_Data_Nr_Seryjne, Concept_Ded,Action,FirmaPlusPlus,Streamsoft,Comarch_ERP_XL };

public enum EtypDokumentuGT { Faktura_VAT_Sprzedazy, Zamowienie_Klienta, Paragon_Imienny, Paragon, WZ, WZ_VAT, Faktura_Zakupu }; 

public enum EtypDokumentuTRZYNASTKAKOMP { WZ, RW };

public enum ErodzajInfo { Naglowek, Towar, Klient, Pozycja, Blad, NaglowekBezKoloru };       

public enum EskutekMagazynowy { Wywolaj, Wycofaj};

public enum EtypDokumentu { Faktura_Zakupu, Faktura_VAT_Sprzedazy, Faktura_ProForma, Zamowienie_Klienta, Paragon, Paragon_Imienny, WZ, WZ_VAT };

public static class UstawieniaImportu
{

    /// <summary>
    /// Enum fields without an initializer default to the member with value 0, here
    /// DodajAutomatycznie.
    /// </summary>
    public static EgdyNieznalezionoTw GdyNieznalezionoTw;

    public static EGTrozpoznajTwPo RozpoznajTwPo_GT;
    public static ENEXOrozpoznajTwPo RozpoznajTwPo_NEXO;

    public static EgdyNieznalezionoKh GdyNieznalezionoKh;

    public static EGTrozpoznajKhPo RozpoznajKhPo_GT;
    public static ENEXOrozpoznajKhPo RozpoznajKhPo_NEXO;

    /// <summary>
    /// Starts at -1 rather than the int default of 0, the same starting value as KategoriaDokId,
    /// IdRachunku and GrupaKhId.
    /// </summary>
    public static int MagazynId = -1;
    /// <summary>
    /// This string is separate from TypDokumentuGT and TypDokumentuE, and nothing here keeps the
    /// three consistent.
    /// </summary>
    public static string TypDokumentu;
    public static EtypDokumentuGT TypDokumentuGT;
    public static string SymbolTransportuSGT = "";
    public static EskutekMagazynowy SkutekMag;
    public static string SymbolTowaru = "";

    public static bool RezerwujStany;

    public static Efirma FirmaXML;
    public static EtypDokumentu TypDokumentuE;
    public static EtypDokumentuTRZYNASTKAKOMP TypDokumentuTrzynastkaKompE;

    public static string OddzialSymbol = "";
    public static string MagazynSymbol = "";

    public static int KategoriaDokId = -1;

    public static bool WyswietlajGdyBladZapisu = false;
    public static int IdRachunku = -1;
    public static int GrupaKhId = -1;

    public static bool ImportujTylkoZaznaczone = false;
    public static bool DataRecznie = false;
    /// <summary>
    /// DateTime.Now is evaluated once, when the class is first initialized, so the field keeps that
    /// moment until something assigns it.
    /// </summary>
    public static DateTime DataWystawienia = DateTime.Now;
    public static string UwagiDoDokumentu = "";
}
