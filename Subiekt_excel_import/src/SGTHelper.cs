/*
 * Connects the import to a Subiekt GT company through two channels: the InsERT COM managers for
 * loading, creating and saving objects, and a raw ADODB connection for read-only lookups plus a
 * few direct inserts. UstawHelper must run first, because every other method reads the static sub,
 * subConn or manager fields it fills. Data enters as PreKontrahent, PreTowar, PreDokument and
 * PrePozycja objects and leaves as saved contractors and products, or as open, unsaved SuDokument
 * objects that the caller saves and closes. Lookups report failure in several ways: some return
 * null or -1, some throw SystemException, and some swallow errors. ZamknijPolaczenia ends the
 * session and clears both handles.
 */
using ADODB;
using GlobalSettings;
using InsERT;
using PreObjects;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Static, so every caller in the process shares one Subiekt session, one ADODB connection and the
/// two warning buffers. Most lookup methods follow one pattern: double any single quotes, build a
/// SELECT, open a client-side forward-only read-only recordset on subConn, read the rows, then
/// close the recordset.
/// </summary>
public static class SGTHelper
{
	/// <summary>
	/// Holds the Subiekt session used for all InsERT calls. It is null until UstawHelper runs and
	/// null again after ZamknijPolaczenia, so any method that dereferences it throws
	/// NullReferenceException outside that window.
	/// </summary>
	public static InsERT.Subiekt sub;
	/// <summary>
	/// An ADODB connection to the same company database that the SQL lookups and the direct
	/// INSERT/UPDATE statements run on. It is assigned and closed only by UstawHelper and
	/// ZamknijPolaczenia.
	/// </summary>
	static ADODB.Connection subConn;

	/// <summary>
	/// Collects non-fatal error messages from the last DodajTowar call. It is reset to null at the
	/// start of each call and read through GetWarningiDodawaniaTw, so read it before the next
	/// product is added.
	/// </summary>
	static string warningiDodawaniaTw;
	/// <summary>
	/// Same role for contractors. AktualizujKontrahenta and DodajKontrahenta each reset it to null,
	/// and GetWarningiDodawaniaKh reads it.
	/// </summary>
	static string warningiDodawaniaKh;


	#region Obsługa kontrahentów

	/// <summary>
	/// Managers cached from sub by UstawHelper. They keep pointing at the old session's managers
	/// after ZamknijPolaczenia until UstawHelper runs again.
	/// </summary>
	public static KontrahenciManager khManager;
	public static SuDokumentyManager dokManager;
	public static TowaryManager twManager;
	public static FinManager finManager;

	/// <summary>
	/// Must be called before any other member. It stores the connection and session, then caches
	/// the four managers from that session, so the session must already be open.
	/// </summary>
	public static void UstawHelper(InsERT.Subiekt subP, ADODB.Connection subConnP)
	{
		subConn = subConnP;
		sub = subP;
		khManager = sub.KontrahenciManager;
		dokManager = sub.SuDokumentyManager;
		twManager = sub.TowaryManager;
		finManager = sub.FinManager;
	}

	/// <summary>
	/// Resolves a contractor from the field of preKontrahent that klucz selects. On a unique match
	/// it returns an open Kontrahent that the caller must Zamknij. It returns null when nothing
	/// matches, throws when the chosen field is null or empty, and for the SQL-based keys throws
	/// when more than one match is found.
	/// </summary>
	public static InsERT.Kontrahent ZnajdzKontrahenta(PreKontrahent preKontrahent, EGTrozpoznajKhPo klucz)
	{
		InsERT.Kontrahent kh = null;

		switch(klucz)
		{
			// Matches on the street of the address row whose adr_TypAdresu is 1, joined to the
			// contractor by id.
			case EGTrozpoznajKhPo.Ulica:
				if (preKontrahent.Ulica != null && preKontrahent.Ulica != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					// Each single quote in the value is doubled so it stays inside the SQL string
					// literal; for example a'b is sent as a''b.
					string sql = "SELECT kh_Id FROM kh__Kontrahent INNER JOIN adr__Ewid ON kh_Id = adr_IdObiektu AND adr_TypAdresu=1 AND adr_Ulica = '" + preKontrahent.Ulica.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					// Every matching row is loaded through khManager and overwrites kh, so after
					// the loop kh holds the last row and ileZnaleziono the total count.
					while (!rs.EOF)
					{
						kh = khManager.Wczytaj(rs.Fields["kh_Id"].Value);
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					// A count above one closes the last loaded object and rejects the lookup as
					// ambiguous. A count of exactly one leaves kh open and returns it.
					if (ileZnaleziono > 1)
					{
						kh.Zamknij();
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") z taką samą ulicą");
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh Ulica");
				}
				break;

			// Symbol and NIP go through the manager. Istnieje is checked first, so an unknown
			// value leaves kh null instead of throwing, while an empty value throws.
			case EGTrozpoznajKhPo.Symbol:
				if (preKontrahent.Symbol != null && preKontrahent.Symbol != "")
				{
					if (khManager.Istnieje(preKontrahent.Symbol))
					{
						kh = khManager.Wczytaj(preKontrahent.Symbol);
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh Symbol");
				}
				break;

			case EGTrozpoznajKhPo.NIP:
				if (preKontrahent.NIP != null && preKontrahent.NIP != "")
				{
					if (khManager.IstniejeWg(preKontrahent.NIP, InsERT.KontrahentParamWyszukEnum.gtaKontrahentWgNip))
					{
						kh = khManager.WczytajKontrahentaWg(preKontrahent.NIP, InsERT.KontrahentParamWyszukEnum.gtaKontrahentWgNip);
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh NIP");
				}
				break;

			// Same join and duplicate rule as the street case, compared against adr_Nazwa of the
			// address row of type 1.
			case EGTrozpoznajKhPo.Nazwa:
				if (preKontrahent.Nazwa != null && preKontrahent.Nazwa != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT kh_Id FROM kh__Kontrahent INNER JOIN adr__Ewid ON kh_Id = adr_IdObiektu AND adr_TypAdresu=1 AND adr_Nazwa = '" + preKontrahent.Nazwa.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						kh = khManager.Wczytaj(rs.Fields["kh_Id"].Value);
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						kh.Zamknij();
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") o takiej nazwie");
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh Nazwa");
				}
				break;
		}

		// A klucz with no case here, such as Email, skips the switch and returns null.
		return kh;
	}

	/// <summary>
	/// Same lookup as the PreKontrahent overload, with the value passed directly.
	/// </summary>
	public static InsERT.Kontrahent ZnajdzKontrahenta(string wartosc, EGTrozpoznajKhPo klucz)
	{
		InsERT.Kontrahent kh = null;

		// Unlike the ID lookups below, this overload has no Email case, so Email yields null.
		switch (klucz)
		{
			case EGTrozpoznajKhPo.Ulica:
				if (wartosc != null && wartosc != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT kh_Id FROM kh__Kontrahent INNER JOIN adr__Ewid ON kh_Id = adr_IdObiektu AND adr_TypAdresu=1 AND adr_Ulica = '" + wartosc.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						kh = khManager.Wczytaj(rs.Fields["kh_Id"].Value);
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						kh.Zamknij();
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") z taką samą ulicą");
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh Ulica");
				}
				break;

			case EGTrozpoznajKhPo.Symbol:
				if (wartosc != null && wartosc != "")
				{
					if (khManager.Istnieje(wartosc))
					{
						kh = khManager.Wczytaj(wartosc);
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh Symbol");
				}
				break;

			case EGTrozpoznajKhPo.NIP:
				if (wartosc != null && wartosc != "")
				{
					if (khManager.IstniejeWg(wartosc, InsERT.KontrahentParamWyszukEnum.gtaKontrahentWgNip))
					{
						kh = khManager.WczytajKontrahentaWg(wartosc, InsERT.KontrahentParamWyszukEnum.gtaKontrahentWgNip);
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh NIP");
				}
				break;

			case EGTrozpoznajKhPo.Nazwa:
				if (wartosc != null && wartosc != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT kh_Id FROM kh__Kontrahent INNER JOIN adr__Ewid ON kh_Id = adr_IdObiektu AND adr_TypAdresu=1 AND adr_Nazwa = '" + wartosc.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						kh = khManager.Wczytaj(rs.Fields["kh_Id"].Value);
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						kh.Zamknij();
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") o takiej nazwie");
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh Nazwa");
				}
				break;
		}

		return kh;
	}

	/// <summary>
	/// Overwrites an existing contractor with the prepared data and saves it. It returns true on a
	/// successful save and false if Zapisz throws, closing the object either way. It throws only
	/// when idKh does not exist.
	/// </summary>
	public static bool AktualizujKontrahenta(PreKontrahent preKontrahent, int idKh)
	{
		// The prepared object is normalised before any field is read, so every comparison below
		// sees the prepared values.
		preKontrahent.PrzygotujDoZapisuDlaSGT();

		warningiDodawaniaKh = null;

		if (khManager.Istnieje(idKh))
		{
			InsERT.Kontrahent kh = khManager.Wczytaj(idKh);
			kh.Symbol = preKontrahent.Symbol;

			// An empty NIP together with a non-empty surname makes the record a person with first
			// and last name. Any other combination makes it a company with name, NIP and full
			// name; for example an empty NIP with an empty surname is still saved as a company.
			if (preKontrahent.NIP == "" && preKontrahent.OsobaNazwisko != "")
			{
				kh.Osoba = true;
				kh.OsobaNazwisko = preKontrahent.OsobaNazwisko;
				kh.OsobaImie = preKontrahent.OsobaImie;
			}
			else
			{
				kh.Osoba = false;
				kh.Nazwa = preKontrahent.Nazwa;
				kh.NIP = preKontrahent.NIP;
				kh.NazwaPelna = preKontrahent.NazwaPelna;
			}

			// Address, phone and e-mail are set inside one try. The first failing setter appends
			// its message to the warnings and skips the remaining setters, but the record is still
			// saved.
			try
			{
				kh.Ulica = preKontrahent.Ulica;
				kh.NrDomu = preKontrahent.NrDomu;
				kh.NrLokalu = preKontrahent.NrLokalu;
				kh.KodPocztowy = preKontrahent.KodPocztowy;
				kh.Miejscowosc = preKontrahent.Miejscowosc;

				if (preKontrahent.Telefon != "")
				{
					bool czyUstawilTelefon = false;
					// Telefony is indexed from 1 up to Liczba inclusive. The scan adds the number
					// only if no existing entry matches it exactly, so repeated updates do not
					// duplicate the phone.
					for (int i = 1; i <= kh.Telefony.Liczba; i++)
					{
						if (kh.Telefony[i].Numer == preKontrahent.Telefon)
						{
							czyUstawilTelefon = true;
						}
					}
					if (!czyUstawilTelefon)
					{
						kh.Telefony.Dodaj(preKontrahent.Telefon);
					}
				}
				kh.Email = preKontrahent.Email;
			}
			catch (Exception e)
			{
				warningiDodawaniaKh += e.Message;
			}

			// A failed save is turned into a false result instead of an exception, after closing
			// the object so it is not left open.
			try
			{
				kh.Zapisz();
				kh.Zamknij();
				return true;
			}
			catch
			{
				kh.Zamknij();
				return false;
			}
			
		}
		else
		{
			throw new Exception("Błąd aktualizacji kontrahenta - Nie ma kontrahenta o takim ID");
		}
	}

	/// <summary>
	/// Creates and saves a new contractor from the prepared data. Field-level errors are collected
	/// in the warnings, while an error from Zapisz propagates to the caller, so a true result means
	/// the save went through.
	/// </summary>
	public static bool DodajKontrahenta(PreKontrahent preKontrahent)
	{
		preKontrahent.PrzygotujDoZapisuDlaSGT();

		warningiDodawaniaKh = null;
		Kontrahent kh = khManager.DodajKontrahenta();
		kh.Typ = InsERT.KontrahentTypEnum.gtaKontrahentTypDostOdb;

		// The symbol is assigned only when one was supplied.
		if (preKontrahent.Symbol != null && preKontrahent.Symbol != "")
		{
			kh.Symbol = preKontrahent.Symbol;
		}
		// Same person-or-company rule as in AktualizujKontrahenta. The phone is added without
		// checking for duplicates because the record is new.
		if (preKontrahent.NIP == "" && preKontrahent.OsobaNazwisko != "")
		{
			kh.Osoba = true;
			kh.OsobaNazwisko = preKontrahent.OsobaNazwisko;
			kh.OsobaImie = preKontrahent.OsobaImie;
		}
		else
		{
			kh.Osoba = false;
			kh.Nazwa = preKontrahent.Nazwa;
			kh.NIP = preKontrahent.NIP;
			kh.NazwaPelna = preKontrahent.NazwaPelna;
		}

		try
		{
			kh.Ulica = preKontrahent.Ulica;
			kh.NrDomu = preKontrahent.NrDomu;
			kh.NrLokalu = preKontrahent.NrLokalu;
			kh.KodPocztowy = preKontrahent.KodPocztowy;
			kh.Miejscowosc = preKontrahent.Miejscowosc;

			if (preKontrahent.Telefon != "")
			{
				kh.Telefony.Dodaj(preKontrahent.Telefon);
			}
			kh.Email = preKontrahent.Email;
		}
		catch (Exception e)
		{
			warningiDodawaniaKh += e.Message;
		}

		try
		{
			// A positive GrupaKhId assigns that group. Zero or a negative value, such as the -1 of
			// the "brak" entry from PobierzGrupyKontrahentow, stores DBNull so the contractor gets
			// no group.
			if(UstawieniaImportu.GrupaKhId>0)
			{
				kh.GrupaId = UstawieniaImportu.GrupaKhId;
			}
			else
			{
				kh.GrupaId = System.DBNull.Value;
			}
		}
		catch(Exception e)
		{
			warningiDodawaniaKh += "Błąd podczas ustawiania grupy kontrahenta: " + e.Message;
		}

		// These two calls are outside any try, so a save failure surfaces as an exception at the
		// caller.
		kh.Zapisz();
		kh.Zamknij();

		return true;
	}

	public static string GetWarningiDodawaniaKh()
	{
		return warningiDodawaniaKh;
	}

	/// <summary>
	/// Returns the id of the single contractor matching the chosen field, or -1 when none matches.
	/// It throws on an empty value or on duplicates. Only the NIP case loads a Kontrahent, and it
	/// closes that object before returning, so the caller owns nothing.
	/// </summary>
	public static int ZnajdzKontrahentaID(PreKontrahent preKontrahent, EGTrozpoznajKhPo klucz)
	{
		InsERT.Kontrahent kh = null;
		int idKontrahenta = -1;

		switch (klucz)
		{
			case EGTrozpoznajKhPo.Ulica:
				if (preKontrahent.Ulica != null && preKontrahent.Ulica != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT kh_Id FROM kh__Kontrahent INNER JOIN adr__Ewid ON kh_Id = adr_IdObiektu AND adr_TypAdresu=1 AND adr_Ulica = '" + preKontrahent.Ulica.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						idKontrahenta = rs.Fields["kh_Id"].Value;
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") z taką samą ulicą");
					}

				}
				else
				{
					throw new System.SystemException("Puste pole Kh Ulica");
				}
				break;

			// Unlike ZnajdzKontrahenta, the symbol is checked with SQL, which lets duplicate
			// symbols be detected and reported with their count.
			case EGTrozpoznajKhPo.Symbol:
				if (preKontrahent.Symbol != null && preKontrahent.Symbol != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT kh_Id FROM kh__Kontrahent WHERE kh_Symbol = '"+ preKontrahent.Symbol.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						idKontrahenta = rs.Fields["kh_Id"].Value;
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") z takim symbolem");
					}

				}
				else
				{
					throw new System.SystemException("Puste pole Kh Symbol");
				}
				break;

			case EGTrozpoznajKhPo.NIP:
				if (preKontrahent.NIP != null && preKontrahent.NIP != "")
				{
					// The NIP with spaces and dashes removed is tried only after the exact form fails.
					string nipBezMyslinikow = preKontrahent.NIP.Replace(" ", "").Replace("-", "");

					// For example, a NIP given as 12-34 56 is looked up first exactly as typed and
					// then as 123456.
					if (khManager.IstniejeWg(preKontrahent.NIP, InsERT.KontrahentParamWyszukEnum.gtaKontrahentWgNip))
					{
						kh = khManager.WczytajKontrahentaWg(preKontrahent.NIP, InsERT.KontrahentParamWyszukEnum.gtaKontrahentWgNip);
						idKontrahenta = kh.Identyfikator;
						kh.Zamknij();
					}
					else if (khManager.IstniejeWg(nipBezMyslinikow, InsERT.KontrahentParamWyszukEnum.gtaKontrahentWgNip))
					{
						kh = khManager.WczytajKontrahentaWg(nipBezMyslinikow, InsERT.KontrahentParamWyszukEnum.gtaKontrahentWgNip);
						idKontrahenta = kh.Identyfikator;
						kh.Zamknij();
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh NIP");
				}
				break;

			case EGTrozpoznajKhPo.Nazwa:
				if (preKontrahent.Nazwa != null && preKontrahent.Nazwa != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT kh_Id FROM kh__Kontrahent INNER JOIN adr__Ewid ON kh_Id = adr_IdObiektu AND adr_TypAdresu=1 AND adr_Nazwa = '" + preKontrahent.Nazwa.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						idKontrahenta = rs.Fields["kh_Id"].Value;
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") o takiej nazwie");
					}

				}
				else
				{
					throw new System.SystemException("Puste pole Kh Nazwa");
				}
				break;
		}

		return idKontrahenta;
	}

	/// <summary>
	/// Same ID lookup for a bare value. It adds an Email key, and its NIP case tries only the exact
	/// form, without stripping spaces and dashes.
	/// </summary>
	public static int ZnajdzKontrahentaID(string wartosc, EGTrozpoznajKhPo klucz)
	{
		InsERT.Kontrahent kh = null;
		int idKontrahenta = -1;

		switch (klucz)
		{
			case EGTrozpoznajKhPo.Ulica:
				if (wartosc != null && wartosc != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT kh_Id FROM kh__Kontrahent INNER JOIN adr__Ewid ON kh_Id = adr_IdObiektu AND adr_TypAdresu=1 AND adr_Ulica = '" + wartosc.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						idKontrahenta = rs.Fields["kh_Id"].Value;
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") z taką samą ulicą");
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh Ulica");
				}
				break;

			case EGTrozpoznajKhPo.Symbol:
				if (wartosc != null && wartosc != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT kh_Id FROM kh__Kontrahent WHERE kh_Symbol = '" + wartosc.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						idKontrahenta = rs.Fields["kh_Id"].Value;
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();
					if (ileZnaleziono > 1)
					{
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") z takim symbolem");
					}

				}
				else
				{
					throw new System.SystemException("Puste pole Kh Symbol");
				}
				break;

			case EGTrozpoznajKhPo.NIP:
				if (wartosc != null && wartosc != "")
				{
					if (khManager.IstniejeWg(wartosc, InsERT.KontrahentParamWyszukEnum.gtaKontrahentWgNip))
					{
						kh = khManager.WczytajKontrahentaWg(wartosc, InsERT.KontrahentParamWyszukEnum.gtaKontrahentWgNip);
						idKontrahenta = kh.Identyfikator;
						kh.Zamknij();
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Kh NIP");
				}
				break;

			case EGTrozpoznajKhPo.Nazwa:
				if (wartosc != null && wartosc != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT kh_Id FROM kh__Kontrahent INNER JOIN adr__Ewid ON kh_Id = adr_IdObiektu AND adr_TypAdresu=1 AND adr_Nazwa = '" + wartosc.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						idKontrahenta = rs.Fields["kh_Id"].Value;
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") o takiej nazwie");
					}

				}
				else
				{
					throw new System.SystemException("Puste pole Kh Nazwa");
				}
				break;
			// Compares against kh_EMail with plain equality. Two contractors sharing the address
			// raise the ambiguity error rather than picking one.
			case EGTrozpoznajKhPo.Email:
				if (wartosc != null && wartosc != "")
				{
					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT kh_Id FROM kh__Kontrahent WHERE kh_EMail = '" + wartosc.Replace("'", "''") + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						idKontrahenta = rs.Fields["kh_Id"].Value;
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						throw new System.SystemException("Istnieje kilka kontrahentów (" + ileZnaleziono + ") z takim adresem E-mail");
					}

				}
				else
				{
					throw new System.SystemException("Puste pole Email");
				}
				break;
		}

		return idKontrahenta;
	}

	/// <summary>
	/// Finds the recipient of a document whose remarks contain the given text, issued within
	/// zakresDni days either side of DataFs, and whose gross value equals KwotaFs. It returns that
	/// recipient's id and throws for empty input, for no documents in the window, and for documents
	/// found with no matching amount.
	/// </summary>
	public static int IdKontrahentaNaFsZUwaga(string WartoscUwagiNaFs, DateTime DataFs, decimal KwotaFs, int zakresDni = 1)
	{
		List<int> znalezieniKh = new List<int>();
		List<decimal> znalezieniKwoty = new List<decimal>();
		int idKontrahenta = -1;

		ADODB.Recordset rs = new ADODB.Recordset();
		int ileZnaleziono = 0;

		// The window is inclusive on both ends. With the default zakresDni of 1 and DataFs on day
		// D, documents issued on days D-1, D and D+1 qualify.
		System.DateTime data1 = DataFs.AddDays(-zakresDni);
		System.DateTime data2 = DataFs.AddDays(zakresDni);

		if (WartoscUwagiNaFs != null && WartoscUwagiNaFs != "")
		{
			// The dates are sent to SQL as yyyy-MM-dd text, which reads the same under any locale.
			string sql = "SELECT dok_OdbiorcaId, dok_WartBrutto FROM dok__Dokument WHERE dok_Uwagi like '%"+ WartoscUwagiNaFs.Replace("'", "''") + "%' and dok_DataWyst >= '" + data1.ToString("yyyy-MM-dd") + "' and dok_DataWyst <= '" + data2.ToString("yyyy-MM-dd") + "'";
			rs.CursorLocation = CursorLocationEnum.adUseClient;
			rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
			ileZnaleziono = 0;
			while (!rs.EOF)
			{
				// The two lists are filled in step, so index i in znalezieniKwoty belongs to the
				// recipient at index i in znalezieniKh.
				znalezieniKh.Add((int)rs.Fields["dok_OdbiorcaId"].Value);
				znalezieniKwoty.Add((decimal)rs.Fields["dok_WartBrutto"].Value);
				ileZnaleziono++;
				rs.MoveNext();
			}

			rs.Close();

			if(ileZnaleziono > 0)
			{
				// The first exact decimal match wins. With amounts 100.00 and 120.50 and KwotaFs
				// 120.5, the index is 1, and the second document's recipient is returned.
				int index = znalezieniKwoty.FindIndex(w => w == KwotaFs);
				if(index > -1)
				{
					return znalezieniKh[index];
				}
				else
				{
					throw new System.SystemException("Znaleziono dokumenty(" + ileZnaleziono + "), ale na żadnym nie zgadza się wartość płatności.");
				}
			}
			else if(ileZnaleziono == 0)
			{
				throw new System.SystemException("Nie znaleziono faktury z uwagą \"" + WartoscUwagiNaFs + "\" w przedziale czasowym " + data1.ToShortDateString() + "-" + data2.ToShortDateString());
			}
		}
		else
		{
			throw new System.SystemException("Puste pole \"Wartość z pola Uwagi na FS\"");
		}

		return idKontrahenta;
	}

	/// <summary>
	/// Writes a delivery address onto an existing contractor, turns the delivery-address flag on
	/// and saves. A save error is rethrown with a prefix, and an unknown id throws. Every address
	/// field of preKontrahent must be non-null, because each is measured with Length.
	/// </summary>
	public static bool DodajAdresDoKlienta(int idKh, PreKontrahent preKontrahent)
	{
		InsERT.Kontrahent kh = null;

		if (khManager.Istnieje(idKh))
		{
			kh = khManager.Wczytaj(idKh);

			// Without a company name, the delivery name is built as first name, a space and
			// surname. An empty first name therefore leaves a leading space.
			if (preKontrahent.Nazwa != "")
			{
				// Each value is cut to a fixed maximum before assignment (name 50, street 60,
				// house and flat number 10, postcode 8, town 40); a 55-character name is stored as
				// its first 50 characters.
				kh.AdrDostNazwa = (preKontrahent.Nazwa.Length > 50) ? preKontrahent.Nazwa.Substring(0, 50) : preKontrahent.Nazwa;
			}
			else
			{
				string nazwa = preKontrahent.OsobaImie + " " + preKontrahent.OsobaNazwisko;
				if (nazwa.Length > 50)
					kh.AdrDostNazwa = nazwa.Substring(0, 50);
				else
					kh.AdrDostNazwa = nazwa;
			}

			kh.AdrDostUlica = (preKontrahent.Ulica.Length > 60) ? preKontrahent.Ulica.Substring(0, 60) : preKontrahent.Ulica;
			kh.AdrDostNrDomu = (preKontrahent.NrDomu.Length > 10) ? preKontrahent.NrDomu.Substring(0, 10) : preKontrahent.NrDomu;
			kh.AdrDostNrLokalu = (preKontrahent.NrLokalu.Length > 10) ? preKontrahent.NrLokalu.Substring(0, 10) : preKontrahent.NrLokalu;
			kh.AdrDostKodPocztowy = (preKontrahent.KodPocztowy.Length > 8) ? preKontrahent.KodPocztowy.Substring(0, 8) : preKontrahent.KodPocztowy;
			kh.AdrDostMiejscowosc = (preKontrahent.Miejscowosc.Length > 40) ? preKontrahent.Miejscowosc.Substring(0, 40) : preKontrahent.Miejscowosc;

			// Setting this flag is what makes the fields above act as the delivery address; it is
			// set before Zapisz so one save stores both.
			kh.AdresDostawy = true;

			try
			{
				kh.Zapisz();
				kh.Zamknij();
				return true;
			}
			catch (Exception e)
			{
				throw new Exception("Błąd dodawania adresu dostawy: " + e.Message);
			}

		}
		else
		{
			throw new Exception("Nie ma kontrahenta o takim ID");
		}
	}

	#endregion

	#region Obsługa towarów

	/// <summary>
	/// Looks up a product and returns it open for the caller to Zamknij, or returns null when
	/// nothing matches. It throws on an empty key field, on duplicate matches for the SQL-based
	/// keys, and on a symbol longer than 20 characters. A fresh TowaryManager is taken from sub
	/// instead of the cached field.
	/// </summary>
	public static InsERT.Towar ZnajdzTowar(PreTowar preTowar, EGTrozpoznajTwPo klucz)
	{
		TowaryManager twManager = sub.TowaryManager;
		InsERT.Towar towar = null;

		// The recognition key is read from UstawieniaImportu.RozpoznajTwPo_GT.
		switch (UstawieniaImportu.RozpoznajTwPo_GT)
		{
			case EGTrozpoznajTwPo.Symbol:
				if (preTowar.Symbol != null && preTowar.Symbol != "")
				{
					// A symbol of 21 or more characters is rejected before any lookup is
					// attempted.
					if (preTowar.Symbol.Length > 20)
					{
						throw new System.SystemException("Nie można wyszukać towaru po symbolu - za długi symbol(" + preTowar.Symbol.Length + ")");
					}
					if (twManager.Istnieje(preTowar.Symbol))
					{
						towar = twManager.Wczytaj(preTowar.Symbol);
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Tw Symbol");
				}
				break;

			case EGTrozpoznajTwPo.NazwaTowaru:
				if (preTowar.Nazwa != null && preTowar.Nazwa != "")
				{
					string nazwa = preTowar.Nazwa.Replace("'", "''");

					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT tw_Id FROM tw__Towar WHERE tw_Nazwa = '" + nazwa + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);


					int ileZnaleziono = 0;
					// As in the contractor lookups, each row is loaded in turn and only the last
					// stays in towar. With more than one row, that last object is closed before
					// throwing.
					while (!rs.EOF)
					{
						towar = twManager.Wczytaj(rs.Fields["tw_Id"].Value);
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						towar.Zamknij();
						throw new System.SystemException("Istnieje kilka towarów (" + ileZnaleziono + ") o takiej nazwie");
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Tw Nazwa");
				}
				break;

			// This overload checks only the base barcode. The string overload below also accepts
			// an additional barcode.
			case EGTrozpoznajTwPo.KodKreskowy:
				if (preTowar.KodKreskowy != null && preTowar.KodKreskowy != "")
				{
					if (twManager.IstniejeWg(preTowar.KodKreskowy, InsERT.TowarParamWyszukEnum.gtaTowarWgPodstKoduKreskowego))
					{
						towar = twManager.WczytajTowarWg(preTowar.KodKreskowy, InsERT.TowarParamWyszukEnum.gtaTowarWgPodstKoduKreskowego);
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Tw Kod Kreskowy");
				}
				break;

			case EGTrozpoznajTwPo.SymbolDostawcy:
				if (preTowar.SymbolDostawcy != null && preTowar.SymbolDostawcy != "")
				{
					string symbolDostawcy = preTowar.SymbolDostawcy.Replace("'", "''");

					ADODB.Recordset rs = new ADODB.Recordset();
					string sql = "SELECT tw_Id FROM tw__Towar WHERE tw_DostSymbol = '" + symbolDostawcy + "'";
					rs.CursorLocation = CursorLocationEnum.adUseClient;
					rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

					int ileZnaleziono = 0;
					while (!rs.EOF)
					{
						towar = twManager.Wczytaj(rs.Fields["tw_Id"].Value);
						ileZnaleziono++;
						rs.MoveNext();
					}
					rs.Close();

					if (ileZnaleziono > 1)
					{
						towar.Zamknij();
						throw new System.SystemException("Istnieje kilka towarów (" + ileZnaleziono + ") o takim samym symbolu dostawcy (" + symbolDostawcy + ")");
					}
				}
				else
				{
					throw new System.SystemException("Puste pole Tw Symbol Dostawcy");
				}
				break;
		}

		return towar;
	}

	/// <summary>
	/// String-keyed product lookup that also supports description, WWW address, remarks and the
	/// eight custom fields. With pokazujBledy false, every error that the non-null guard clauses
	/// would throw, including the ambiguity errors, becomes a null result, so null then means
	/// either "not found" or "failed".
	/// </summary>
	public static InsERT.Towar ZnajdzTowar(string wartosc, EGTrozpoznajTwPo klucz, bool pokazujBledy = true)
	{
		TowaryManager twManager = sub.TowaryManager;
		InsERT.Towar towar = null;

		try
		{
			switch (klucz)
			{
				case EGTrozpoznajTwPo.Symbol:
					if (wartosc != null && wartosc != "")
					{
						if (wartosc.Length > 20)
						{
							throw new System.SystemException("Nie można wyszukać towaru po symbolu - za długi symbol(" + wartosc.Length + ")");
						}
						if (twManager.Istnieje(wartosc))
						{
							towar = twManager.Wczytaj(wartosc);
						}
					}
					else
					{
						throw new System.SystemException("Puste pole Symbol");
					}
					break;

				case EGTrozpoznajTwPo.NazwaTowaru:
					if (wartosc != null && wartosc != "")
					{
						// The quote-doubled text replaces wartosc itself, so the ambiguity
						// messages below show the doubled form.
						wartosc = wartosc.Replace("'", "''");

						ADODB.Recordset rs = new ADODB.Recordset();
						string sql = "SELECT tw_Id FROM tw__Towar WHERE tw_Nazwa = '" + wartosc + "'";
						rs.CursorLocation = CursorLocationEnum.adUseClient;
						rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

						int ileZnaleziono = 0;
						while (!rs.EOF)
						{
							towar = twManager.Wczytaj(rs.Fields["tw_Id"].Value);
							ileZnaleziono++;
							rs.MoveNext();
						}
						rs.Close();

						if (ileZnaleziono > 1)
						{
							towar.Zamknij();
							throw new System.SystemException("Istnieje kilka towarów (" + ileZnaleziono + ") o nazwie: " + wartosc);
						}
					}
					else
					{
						throw new System.SystemException("Puste pole Nazwa");
					}
					break;

				case EGTrozpoznajTwPo.KodKreskowy:
					if (wartosc != null && wartosc != "")
					{
						// Either the base barcode or any additional barcode counts as a match, and
						// the load uses the barcode that matched.
						if (twManager.IstniejeWg(wartosc, InsERT.TowarParamWyszukEnum.gtaTowarWgPodstKoduKreskowego))
						{
							towar = twManager.WczytajTowarWg(wartosc, InsERT.TowarParamWyszukEnum.gtaTowarWgPodstKoduKreskowego);
						}
						else if (twManager.IstniejeWg(wartosc, InsERT.TowarParamWyszukEnum.gtaTowarWgKoduKreskowego))
						{
							towar = twManager.WczytajTowarWg(wartosc, InsERT.TowarParamWyszukEnum.gtaTowarWgKoduKreskowego);
						}
					}
					else
					{
						throw new System.SystemException("Puste pole Kod Kreskowy");
					}
					break;

				case EGTrozpoznajTwPo.SymbolDostawcy:
					if (wartosc != null && wartosc != "")
					{
						wartosc = wartosc.Replace("'", "''");

						ADODB.Recordset rs = new ADODB.Recordset();
						string sql = "SELECT tw_Id FROM tw__Towar WHERE tw_DostSymbol = '" + wartosc + "'";
						rs.CursorLocation = CursorLocationEnum.adUseClient;
						rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

						int ileZnaleziono = 0;
						while (!rs.EOF)
						{
							towar = twManager.Wczytaj(rs.Fields["tw_Id"].Value);
							ileZnaleziono++;
							rs.MoveNext();
						}
						rs.Close();

						if (ileZnaleziono > 1)
						{
							towar.Zamknij();
							throw new System.SystemException("Istnieje kilka towarów (" + ileZnaleziono + ") o takim samym symbolu dostawcy (" + wartosc + ")");
						}
					}
					else
					{
						throw new System.SystemException("Puste pole Symbol Dostawcy");
					}
					break;

				case EGTrozpoznajTwPo.OpisTowaru:
					if (wartosc != null && wartosc != "")
					{
						wartosc = wartosc.Replace("'", "''");

						ADODB.Recordset rs = new ADODB.Recordset();
						string sql = "SELECT tw_Id FROM tw__Towar WHERE tw_Opis = '" + wartosc + "'";
						rs.CursorLocation = CursorLocationEnum.adUseClient;
						rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);


						int ileZnaleziono = 0;
						while (!rs.EOF)
						{
							towar = twManager.Wczytaj(rs.Fields["tw_Id"].Value);
							ileZnaleziono++;
							rs.MoveNext();
						}
						rs.Close();

						if (ileZnaleziono > 1)
						{
							towar.Zamknij();
							throw new System.SystemException("Istnieje kilka towarów (" + ileZnaleziono + ") o opisie: " + wartosc);
						}
					}
					else
					{
						throw new System.SystemException("Puste pole Opis");
					}
					break;

				case EGTrozpoznajTwPo.AdresWWWtowaru:
					if (wartosc != null && wartosc != "")
					{
						wartosc = wartosc.Replace("'", "''");

						ADODB.Recordset rs = new ADODB.Recordset();
						string sql = "SELECT tw_Id FROM tw__Towar WHERE tw_WWW = '" + wartosc + "'";
						rs.CursorLocation = CursorLocationEnum.adUseClient;
						rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);


						int ileZnaleziono = 0;
						while (!rs.EOF)
						{
							towar = twManager.Wczytaj(rs.Fields["tw_Id"].Value);
							ileZnaleziono++;
							rs.MoveNext();
						}
						rs.Close();

						if (ileZnaleziono > 1)
						{
							towar.Zamknij();
							throw new System.SystemException("Istnieje kilka towarów (" + ileZnaleziono + ") o adresie www: " + wartosc);
						}
					}
					else
					{
						throw new System.SystemException("Puste pole Adres WWW");
					}
					break;

				case EGTrozpoznajTwPo.UwagiTowaru:
					if (wartosc != null && wartosc != "")
					{
						wartosc = wartosc.Replace("'", "''");

						ADODB.Recordset rs = new ADODB.Recordset();
						string sql = "SELECT tw_Id FROM tw__Towar WHERE tw_Uwagi = '" + wartosc + "'";
						rs.CursorLocation = CursorLocationEnum.adUseClient;
						rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);


						int ileZnaleziono = 0;
						while (!rs.EOF)
						{
							towar = twManager.Wczytaj(rs.Fields["tw_Id"].Value);
							ileZnaleziono++;
							rs.MoveNext();
						}
						rs.Close();

						if (ileZnaleziono > 1)
						{
							towar.Zamknij();
							throw new System.SystemException("Istnieje kilka towarów (" + ileZnaleziono + ") o uwagach: " + wartosc);
						}
					}
					else
					{
						throw new System.SystemException("Puste pole Uwagi");
					}
					break;

				case EGTrozpoznajTwPo.PwSTD:
					if (wartosc != null && wartosc != "")
					{
						wartosc = wartosc.Replace("'", "''");

						ADODB.Recordset rs = new ADODB.Recordset();
						// A product matches when the value equals any one of tw_Pole1 to tw_Pole8.
						// One product whose value appears in two of its fields is still a single
						// row and counts once.
						string sql = "SELECT tw_Id FROM tw__Towar WHERE tw_Pole1 = '" + wartosc + "' or tw_Pole2 = '" + wartosc + "' or tw_Pole3 = '" + wartosc + "' or tw_Pole4 = '" + wartosc + "' or tw_Pole5 = '" + wartosc + "' or tw_Pole6 = '" + wartosc + "' or tw_Pole7 = '" + wartosc + "' or tw_Pole8 = '" + wartosc + "'";
						rs.CursorLocation = CursorLocationEnum.adUseClient;
						rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);


						int ileZnaleziono = 0;
						while (!rs.EOF)
						{
							towar = twManager.Wczytaj(rs.Fields["tw_Id"].Value);
							ileZnaleziono++;
							rs.MoveNext();
						}
						rs.Close();

						if (ileZnaleziono > 1)
						{
							towar.Zamknij();
							throw new System.SystemException("Istnieje kilka towarów (" + ileZnaleziono + ") o polu własnym: " + wartosc);
						}
					}
					else
					{
						throw new System.SystemException("Puste pole Pole Własne");
					}
					break;
			}		
		}
		catch (Exception ex)
		{
			// With error reporting on, the caught exception is thrown again; otherwise the caller
			// gets null.
			if (pokazujBledy)
			{
				throw ex;
			}
			else
			{
				return null;
			}
		}

		return towar;
	}

	/// <summary>
	/// Creates a product, service or set from the prepared data and saves it. Descriptive fields
	/// are set unguarded, while measure, barcode, price and VAT errors go to the warnings, and a
	/// save failure propagates. rodzaj must be one of the three handled values, or towar stays null
	/// and the first assignment throws.
	/// </summary>
	public static bool DodajTowar(PreTowar preTowar)
	{
		preTowar.PrzygotujDoZapisuDlaSGT();
		warningiDodawaniaTw = null;

		TowaryManager twManager = sub.TowaryManager;
		InsERT.Towar towar = null;

		if (preTowar.rodzaj == Rodzaj.Towar)
		{
			towar = twManager.DodajTowar();
		}
		else if (preTowar.rodzaj == Rodzaj.Usluga)
		{
			towar = twManager.DodajUsluge();
		}
		else if (preTowar.rodzaj == Rodzaj.Komplet)
		{
			towar = twManager.DodajKomplet();
		}

		towar.Symbol = preTowar.Symbol;
		towar.Nazwa = preTowar.Nazwa;
		towar.Opis = preTowar.Opis;
		towar.WWW = preTowar.AdresWWW;
		towar.Uwagi = preTowar.Uwagi;

		try
		{
			towar.SymbolUDostawcy = preTowar.SymbolDostawcy;


			// The same unit is used as the base measure and as the sales unit.
			towar.Miary.Podstawowa = preTowar.JM;
			towar.SprzedazJm = preTowar.JM;

			// An empty barcode is skipped so the product is created without a base barcode instead
			// of with an empty one.
			if (preTowar.KodKreskowy != "")
			{
				towar.KodyKreskowe.Podstawowy = preTowar.KodKreskowy;
			}

			towar.CenaKartotekowa = preTowar.PobierzCene();
		}
		catch (Exception e)
		{
			warningiDodawaniaTw += e.Message;
		}


		try
		{
			// A dot is turned into a comma before parsing, so a rate such as 23.00 parses as 23
			// under a comma-decimal culture. PobierzIdVat returns -1 when no visible rate matches,
			// and then the product keeps the VAT id it already had.
			int idVat = PobierzIdVat(decimal.Parse(preTowar.Vat.Replace(".", ",")));
			towar.SprzedazVatId = (idVat > 0) ? idVat : towar.SprzedazVatId;
		}
		catch (Exception e)
		{
			warningiDodawaniaTw += "Błąd ustawiania stawki VAT: " + e.Message;
		}

		// Saving happens after both guarded blocks, so a product with warnings is still stored.
		towar.Zapisz();
		towar.Zamknij();


		return true;
	}

	/// <summary>
	/// Builds a product object from the prepared data without saving it, ignoring any error while
	/// filling the fields. The returned Towar is open, and the caller decides whether to Zapisz and
	/// must Zamknij it.
	/// </summary>
	public static Towar getTowarFromPreTowar(PreTowar preTowar)
	{
		TowaryManager twManager = sub.TowaryManager;
		InsERT.Towar towar = twManager.DodajTowar();

		towar.Symbol = preTowar.Symbol;
		towar.Nazwa = preTowar.Nazwa;
		try
		{
			towar.SymbolUDostawcy = preTowar.SymbolDostawcy;
			towar.SprzedazVatId = preTowar.Vat;

			towar.Miary.Podstawowa = preTowar.JM;

			if (preTowar.KodKreskowy != "")
			{
				towar.KodyKreskowe.Podstawowy = preTowar.KodKreskowy;
			}

			towar.CenaKartotekowa = preTowar.PobierzCene();
		}
		catch (Exception e)
		{

		}
	
		return towar;
	}

	public static string GetWarningiDodawaniaTw()
	{
		return warningiDodawaniaTw;
	}
		
	#endregion

	#region Obsługa faktur



	/// <summary>
	/// Builds an unsaved document of the named kind for contractor kh, with one line per prepared
	/// product, in order. It throws when the two lists differ in length or when a product cannot be
	/// found. The returned document is open, and saving and closing it is up to the caller.
	/// </summary>
	public static InsERT.SuDokument PrzygotujDokument(string rodzaj, InsERT.Kontrahent kh, List<PreTowar> preTowary, List<PrePozycja> danePozycji, PreDokument daneDokumentu)
	{

		// The line values are matched to products purely by position, so the two lists must be the
		// same length.
		if (preTowary.Count() == danePozycji.Count)
		{
			InsERT.SuDokument dok = UtworzDokument(rodzaj);
			dok.KontrahentId = kh.Identyfikator;

			dok.LiczonyOdCenNetto = true;

			for (int i = 0; i < preTowary.Count; i++)
			{
				// Each product is closed right after being added as a line, so no product object
				// stays open across iterations.
				InsERT.Towar towar = ZnajdzTowar(preTowary[i], UstawieniaImportu.RozpoznajTwPo_GT);
				if (towar != null)
				{
					dok.Pozycje.Dodaj(towar);
					towar.Zamknij();
				}
				else
				{
					throw new System.SystemException("Nie znaleziono potrzebnego towaru mimo, że przed próbą importu był w bazie subiekta.");
				}
			}

			// Automatic recalculation is off while the line values are written one by one and back
			// on before Przelicz. The line order matches danePozycji because lines were added in
			// list order.
			dok.AutoPrzeliczanie = false;
			for (int i = 0; i < danePozycji.Count; i++)
			{
				// Pozycje is indexed from 1, so list entry i maps to line i + 1.
				InsERT.SuPozycja pozycja = dok.Pozycje[i + 1];

				pozycja.IloscJm = danePozycji[i].Ilosc;
				pozycja.CenaNettoPrzedRabatem = danePozycji[i].CenaNettoPrzedRabatem;
				pozycja.RabatProcent = danePozycji[i].RabatProcent;
				pozycja.Opis = danePozycji[i].OpisPozycji;

				// The delivery code is set only when rodzaj is exactly the purchase-invoice text
				// that UtworzDokument also uses.
				if (rodzaj == "(FZ) Faktura zakupu")
				{
					pozycja.KodDostawy = danePozycji[i].KodDostawy;
				}

				// A total of -1 or less means the source gave no total, so the line keeps what
				// Subiekt derives from price, quantity and discount. Any value of zero or more
				// overrides it.
				if (danePozycji[i].WartoscCalejPozycjiNetto > -1) pozycja.WartoscNettoPrzedRabatem = danePozycji[i].WartoscCalejPozycjiNetto;
				if (danePozycji[i].WartoscCalejPozycjiNettoZRabatem > -1) pozycja.WartoscNettoPoRabacie = danePozycji[i].WartoscCalejPozycjiNettoZRabatem;
				if (danePozycji[i].WartoscCalejPozycjiBrutto > -1) pozycja.WartoscBruttoPrzedRabatem = danePozycji[i].WartoscCalejPozycjiBrutto;
				if (danePozycji[i].WartoscCalejPozycjiBruttoZRabatem > -1) pozycja.WartoscBruttoPoRabacie = danePozycji[i].WartoscCalejPozycjiBruttoZRabatem;

			}
			dok.AutoPrzeliczanie = true;

			// Recalculation must come before the payment block, because PlatnoscKredytKwota copies
			// WartoscBrutto.
			dok.Przelicz();

			// Each date falls back to the general Data when its specific date is null.
			if (daneDokumentu.DataOtrzymania != null)
			{
				dok.DataOtrzymania = daneDokumentu.DataOtrzymania;
			}
			else
			{
				dok.DataOtrzymania = daneDokumentu.Data;
			}

			if (daneDokumentu.DataWystawienia != null)
			{
				dok.DataWystawienia = daneDokumentu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}

			if (daneDokumentu.DataZakonczeniaDostawy != null)
			{
				dok.DataZakonczeniaDostawy = daneDokumentu.DataZakonczeniaDostawy;
			}
			else
			{
				dok.DataZakonczeniaDostawy = daneDokumentu.Data;
			}

			// A deferred payment is set only when both dates exist and the payment date is
			// strictly later. Its amount is the whole recalculated gross, so a payment due on the
			// issue day sets no credit.
			if (daneDokumentu.DataPlatnosci != null && daneDokumentu.DataWystawienia != null)
			{
				if (daneDokumentu.DataPlatnosci > daneDokumentu.DataWystawienia)
				{
					dok.PlatnoscKredytTermin = daneDokumentu.DataPlatnosci;
					dok.PlatnoscKredytKwota = dok.WartoscBrutto;
				}
			}

			dok.NumerOryginalny = daneDokumentu.NumerDokumentu;

			dok.Uwagi = daneDokumentu.Uwagi;

			return dok;
		}
		else
		{
			throw new System.SystemException("Ilość pozycji nie zgadza się z ilością towarów, prawdopodobnie nastąpił błąd przy wczytywaniu/dodawaniu towaru dla tego dokumentu");
		}
	}


	/// <summary>
	/// Builds a gross-priced, unsaved document from the matched product lines, plus an optional
	/// transport line. It returns the document open for the caller to save and close. It throws on
	/// a length mismatch, a missing product or a missing transport item.
	/// </summary>
	public static InsERT.SuDokument PrzygotujDokumentDlaMS(EtypDokumentuGT typDok, PreDokument daneDokumentu, int khFV, List<PreTowar> preTowary, List<PrePozycja> danePozycji)
	{
		InsERT.TowaryManager twManager = sub.TowaryManager;

		if (preTowary.Count() != danePozycji.Count)
		{
			throw new System.SystemException("Ilość pozycji nie zgadza się z ilością towarów, prawdopodobnie nastąpił błąd przy wczytywaniu danych o towarach dla tej transakcji");
		}

		InsERT.SuDokument dok = UtworzDokument(typDok);
		dok.KontrahentId = khFV;
		dok.LiczonyOdCenBrutto = true;
		InsERT.SuPozycje wiersze = dok.Pozycje;
		dok.AutoPrzeliczanie = false;

		for (int i = 0; i < danePozycji.Count; i++)
		{
			InsERT.Towar tw = ZnajdzTowar(preTowary[i], UstawieniaImportu.RozpoznajTwPo_GT);
			if (tw != null)
			{
				InsERT.SuPozycja poz = wiersze.Dodaj(tw);
				// The source's after-discount gross price is written as the line's before-discount
				// gross price, so the line carries the final price with no separate discount.
				poz.CenaBruttoPrzedRabatem = danePozycji[i].CenaBruttoPoRabacie;
				poz.IloscJm = danePozycji[i].Ilosc;
				tw.Zamknij();
			}
			else
			{
				throw new System.SystemException("Nie znaleziono potrzebnego towaru (" + preTowary[i].Symbol + ") mimo, że przed próbą importu był w bazie subiekta.");
			}
		}

		// A transport cost above zero needs a non-empty transport symbol that exists in Subiekt,
		// or the whole document is rejected. A zero cost adds no line at all.
		if (daneDokumentu.TransportKoszt > 0)
		{
			if (UstawieniaImportu.SymbolTransportuSGT != "" && twManager.Istnieje(UstawieniaImportu.SymbolTransportuSGT))
			{
				InsERT.Towar towar = twManager.Wczytaj(UstawieniaImportu.SymbolTransportuSGT);
				InsERT.SuPozycja poz2 = wiersze.Dodaj(towar);
				{
					poz2.CenaBruttoPrzedRabatem = daneDokumentu.TransportKoszt;
				}
				towar.Zamknij();
			}
			else
			{
				throw new System.SystemException("Nie znaleziono w Subiekcie usługi/towaru podanej jako transport (" + UstawieniaImportu.SymbolTransportuSGT + ")");
			}
		}

		dok.AutoPrzeliczanie = true;
		dok.Przelicz();

		if (daneDokumentu.DataOtrzymania != null)
		{
			dok.DataOtrzymania = daneDokumentu.DataOtrzymania;
		}
		else
		{
			dok.DataOtrzymania = daneDokumentu.Data;
		}


		// With manual dating on, the issue date comes from the import settings; otherwise it comes
		// from the document's own issue date, falling back to Data.
		if (UstawieniaImportu.DataRecznie)
		{
			if (daneDokumentu.Data != null)
			{
				dok.DataWystawienia = UstawieniaImportu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}
		}
		else
		{
			if (daneDokumentu.DataWystawienia != null)
			{
				dok.DataWystawienia = daneDokumentu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}
		}
		

		// Unlike PrzygotujDokument, this end-of-delivery date has no fallback and is left at
		// Subiekt's value when absent.
		if (daneDokumentu.DataZakonczeniaDostawy != null)
		{
			dok.DataZakonczeniaDostawy = daneDokumentu.DataZakonczeniaDostawy;
		}
		
		dok.NumerOryginalny = daneDokumentu.OrgNumerDokument;

		dok.Uwagi = daneDokumentu.Uwagi;

		// With the Wycofaj setting the document is created with the withdrawn status.
		if (UstawieniaImportu.SkutekMag == EskutekMagazynowy.Wycofaj)
		{
			dok.StatusDokumentu = SubiektDokumentStatusEnum.gtaSubiektDokumentStatusWycofany;
		}

		return dok;
	}

	/// <summary>
	/// Same as PrzygotujDokumentDlaMS but without a transport line, so TransportKoszt is ignored.
	/// </summary>
	public static InsERT.SuDokument PrzygotujDokumentDlaMS_DlaEvtato(EtypDokumentuGT typDok, PreDokument daneDokumentu, int khFV, List<PreTowar> preTowary, List<PrePozycja> danePozycji)
	{
		InsERT.TowaryManager twManager = sub.TowaryManager;

		if (preTowary.Count() != danePozycji.Count)
		{
			throw new System.SystemException("Ilość pozycji nie zgadza się z ilością towarów, prawdopodobnie nastąpił błąd przy wczytywaniu danych o towarach dla tej transakcji");
		}

		InsERT.SuDokument dok = UtworzDokument(typDok);
		dok.KontrahentId = khFV;
		dok.LiczonyOdCenBrutto = true;
		InsERT.SuPozycje wiersze = dok.Pozycje;
		dok.AutoPrzeliczanie = false;

		for (int i = 0; i < danePozycji.Count; i++)
		{
			InsERT.Towar tw = ZnajdzTowar(preTowary[i], UstawieniaImportu.RozpoznajTwPo_GT);
			if (tw != null)
			{
				InsERT.SuPozycja poz = wiersze.Dodaj(tw);
				{
					poz.CenaBruttoPrzedRabatem = danePozycji[i].CenaBruttoPoRabacie;
					poz.IloscJm = danePozycji[i].Ilosc;
				}
				tw.Zamknij();
			}
			else
			{
				throw new System.SystemException("Nie znaleziono potrzebnego towaru (" + preTowary[i].Symbol + ") mimo, że przed próbą importu był w bazie subiekta.");
			}
		}

		dok.AutoPrzeliczanie = true;
		dok.Przelicz();

		if (daneDokumentu.DataOtrzymania != null)
		{
			dok.DataOtrzymania = daneDokumentu.DataOtrzymania;
		}
		else
		{
			dok.DataOtrzymania = daneDokumentu.Data;
		}

		if (UstawieniaImportu.DataRecznie)
		{
			if (daneDokumentu.Data != null)
			{
				dok.DataWystawienia = UstawieniaImportu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}
		}
		else
		{
			if (daneDokumentu.DataWystawienia != null)
			{
				dok.DataWystawienia = daneDokumentu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}
		}

		if (daneDokumentu.DataZakonczeniaDostawy != null)
		{
			dok.DataZakonczeniaDostawy = daneDokumentu.DataZakonczeniaDostawy;
		}
		
		dok.NumerOryginalny = daneDokumentu.OrgNumerDokument;

		dok.Uwagi = daneDokumentu.Uwagi;

		if (UstawieniaImportu.SkutekMag == EskutekMagazynowy.Wycofaj)
		{
			dok.StatusDokumentu = SubiektDokumentStatusEnum.gtaSubiektDokumentStatusWycofany;
		}

		return dok;
	}

	/// <summary>
	/// Builds a document with one fixed product, taken from UstawieniaImportu.SymbolTowaru and
	/// carrying the whole amount less transport, plus a transport line when the cost is above zero.
	/// A missing fixed product or transport item throws.
	/// </summary>
	public static InsERT.SuDokument PrzygotujDokumentDlaMS_PelviRia(EtypDokumentuGT typDok, PreDokument daneDokumentu, int khFV, List<PreTowar> preTowary, List<PrePozycja> danePozycji)
	{
		InsERT.TowaryManager twManager = sub.TowaryManager;

		if (preTowary.Count() != danePozycji.Count)
		{
			throw new System.SystemException("Ilość pozycji nie zgadza się z ilością towarów, prawdopodobnie nastąpił błąd przy wczytywaniu danych o towarach dla tej transakcji");
		}

		InsERT.SuDokument dok = UtworzDokument(typDok);
		dok.KontrahentId = khFV;
		dok.LiczonyOdCenBrutto = true;
		InsERT.SuPozycje wiersze = dok.Pozycje;
		dok.AutoPrzeliczanie = false;

		if (twManager.Istnieje(UstawieniaImportu.SymbolTowaru))
		{
			InsERT.Towar tw = twManager.Wczytaj(UstawieniaImportu.SymbolTowaru);

			InsERT.SuPozycja poz = wiersze.Dodaj(tw);
			{
				poz.CenaBruttoPrzedRabatem = daneDokumentu.BruttoRazem - daneDokumentu.TransportKoszt;
			}
			tw.Zamknij();
		}
		else
		{
			throw new System.SystemException("Nie znaleziono w Subiekcie usługi/towaru podanej jako podstawowa na dokumencie (" + UstawieniaImportu.SymbolTowaru + ")");
		}

		if (daneDokumentu.TransportKoszt > 0)
		{
			if (UstawieniaImportu.SymbolTransportuSGT != "" && twManager.Istnieje(UstawieniaImportu.SymbolTransportuSGT))
			{
				InsERT.Towar towar = twManager.Wczytaj(UstawieniaImportu.SymbolTransportuSGT);
				InsERT.SuPozycja poz2 = wiersze.Dodaj(towar);
				{
					poz2.CenaBruttoPrzedRabatem = daneDokumentu.TransportKoszt;
				}
				towar.Zamknij();
			}
			else
			{
				throw new System.SystemException("Nie znaleziono w Subiekcie usługi/towaru podanej jako transport (" + UstawieniaImportu.SymbolTransportuSGT + ")");
			}
		}

		dok.AutoPrzeliczanie = true;
		dok.Przelicz();

		if (daneDokumentu.DataOtrzymania != null)
		{
			dok.DataOtrzymania = daneDokumentu.DataOtrzymania;
		}
		else
		{
			dok.DataOtrzymania = daneDokumentu.Data;
		}

		if (UstawieniaImportu.DataRecznie)
		{
			if (daneDokumentu.Data != null)
			{
				dok.DataWystawienia = UstawieniaImportu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}
		}
		else
		{
			if (daneDokumentu.DataWystawienia != null)
			{
				dok.DataWystawienia = daneDokumentu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}
		}

		if (daneDokumentu.DataZakonczeniaDostawy != null)
		{
			dok.DataZakonczeniaDostawy = daneDokumentu.DataZakonczeniaDostawy;
		}

		dok.NumerOryginalny = daneDokumentu.OrgNumerDokument;

		if (UstawieniaImportu.SkutekMag == EskutekMagazynowy.Wycofaj)
		{
			dok.StatusDokumentu = SubiektDokumentStatusEnum.gtaSubiektDokumentStatusWycofany;
		}

		return dok;
	}

	/// <summary>
	/// Like the PelviRia variant, except the transport line is always added, even at zero cost. A
	/// missing transport symbol therefore always aborts.
	/// </summary>
	public static InsERT.SuDokument PrzygotujDokumentDlaMS_NorleRia(EtypDokumentuGT typDok, PreDokument daneDokumentu, int khFV, List<PreTowar> preTowary, List<PrePozycja> danePozycji)
	{
		InsERT.TowaryManager twManager = sub.TowaryManager;

		if (preTowary.Count() != danePozycji.Count)
		{
			throw new System.SystemException("Ilość pozycji nie zgadza się z ilością towarów, prawdopodobnie nastąpił błąd przy wczytywaniu danych o towarach dla tej transakcji");
		}

		InsERT.SuDokument dok = UtworzDokument(typDok);
		dok.KontrahentId = khFV;
		dok.LiczonyOdCenBrutto = true;
		InsERT.SuPozycje wiersze = dok.Pozycje;
		dok.AutoPrzeliczanie = false;

		if (twManager.Istnieje(UstawieniaImportu.SymbolTowaru))
		{
			InsERT.Towar tw = twManager.Wczytaj(UstawieniaImportu.SymbolTowaru);

			InsERT.SuPozycja poz = wiersze.Dodaj(tw);
			{
				poz.CenaBruttoPrzedRabatem = daneDokumentu.BruttoRazem - daneDokumentu.TransportKoszt;
			}
			tw.Zamknij();
		}
		else
		{
			throw new System.SystemException("Nie znaleziono w Subiekcie usługi/towaru podanej jako podstawowa na dokumencie (" + UstawieniaImportu.SymbolTowaru + ")");
		}

		if (UstawieniaImportu.SymbolTransportuSGT != "" && twManager.Istnieje(UstawieniaImportu.SymbolTransportuSGT))
		{
			InsERT.Towar towar = twManager.Wczytaj(UstawieniaImportu.SymbolTransportuSGT);
			InsERT.SuPozycja poz2 = wiersze.Dodaj(towar);
			{
				poz2.CenaBruttoPrzedRabatem = daneDokumentu.TransportKoszt;
			}
			towar.Zamknij();
		}
		else
		{
			throw new System.SystemException("Nie znaleziono w Subiekcie usługi/towaru podanej jako transport (" + UstawieniaImportu.SymbolTransportuSGT + ")");
		}

		dok.AutoPrzeliczanie = true;
		dok.Przelicz();

		if (daneDokumentu.DataOtrzymania != null)
		{
			dok.DataOtrzymania = daneDokumentu.DataOtrzymania;
		}
		else
		{
			dok.DataOtrzymania = daneDokumentu.Data;
		}

		if (UstawieniaImportu.DataRecznie)
		{
			if (daneDokumentu.Data != null)
			{
				dok.DataWystawienia = UstawieniaImportu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}
		}
		else
		{
			if (daneDokumentu.DataWystawienia != null)
			{
				dok.DataWystawienia = daneDokumentu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}
		}

		if (daneDokumentu.DataZakonczeniaDostawy != null)
		{
			dok.DataZakonczeniaDostawy = daneDokumentu.DataZakonczeniaDostawy;
		}

		dok.NumerOryginalny = daneDokumentu.OrgNumerDokument;

		if (UstawieniaImportu.SkutekMag == EskutekMagazynowy.Wycofaj)
		{
			dok.StatusDokumentu = SubiektDokumentStatusEnum.gtaSubiektDokumentStatusWycofany;
		}

		return dok;
	}

	/// <summary>
	/// Builds a gross-based document from the matched products and an optional transport line.
	/// After recalculation it forces the document total to BruttoRazem and records the whole gross
	/// as a cash payment.
	/// </summary>
	public static InsERT.SuDokument PrzygotujDokumentDlaPS(EtypDokumentuGT typDok, PreDokument daneDokumentu, int khFV, List<PreTowar> preTowary, List<PrePozycja> danePozycji)
	{
		InsERT.TowaryManager twManager = sub.TowaryManager;

		if (preTowary.Count() != danePozycji.Count)
		{
			throw new System.SystemException("Ilość pozycji nie zgadza się z ilością towarów, prawdopodobnie nastąpił błąd przy wczytywaniu danych o towarach dla tej transakcji");
		}

		InsERT.SuDokument dok = UtworzDokument(typDok);
		dok.KontrahentId = khFV;
		dok.LiczonyOdCenBrutto = true;
		InsERT.SuPozycje wiersze = dok.Pozycje;
		dok.AutoPrzeliczanie = false;

		for (int i = 0; i < danePozycji.Count; i++)
		{
			InsERT.Towar tw = ZnajdzTowar(preTowary[i], UstawieniaImportu.RozpoznajTwPo_GT);
			if (tw != null)
			{
				InsERT.SuPozycja poz = wiersze.Dodaj(tw);
				{
					poz.CenaBruttoPrzedRabatem = danePozycji[i].CenaNettoPrzedRabatem;
					poz.IloscJm = danePozycji[i].Ilosc;
				}
				tw.Zamknij();
			}
			else
			{
				throw new System.SystemException("Nie znaleziono potrzebnego towaru (" + preTowary[i].Symbol + ") mimo, że przed próbą importu był w bazie subiekta.");
			}
		}

		// With an empty transport symbol a positive transport cost is silently not added. With a
		// configured symbol missing from Subiekt the document is rejected.
		if (UstawieniaImportu.SymbolTransportuSGT != "" && daneDokumentu.TransportKoszt > 0)
		{
			if (twManager.Istnieje(UstawieniaImportu.SymbolTransportuSGT))
			{
				InsERT.Towar towar = twManager.Wczytaj(UstawieniaImportu.SymbolTransportuSGT);
				InsERT.SuPozycja poz2 = wiersze.Dodaj(towar);
				{
					poz2.CenaNettoPrzedRabatem = daneDokumentu.TransportKoszt;
				}
				towar.Zamknij();
			}
			else
			{
				throw new System.SystemException("Nie znaleziono w Subiekcie usługi/towaru podanej jako transport (" + UstawieniaImportu.SymbolTransportuSGT + ")");
			}
		}

		dok.AutoPrzeliczanie = true;
		dok.Przelicz();

		// NadajRabatDoWartosci is called with the source total after Przelicz, and the cash amount
		// is read afterwards, so it reflects the adjusted WartoscBrutto. Swapping these two lines
		// would record the pre-adjustment value.
		dok.NadajRabatDoWartosci(daneDokumentu.BruttoRazem);
		dok.PlatnoscGotowkaKwota = dok.WartoscBrutto;

		if (daneDokumentu.DataOtrzymania != null)
		{
			dok.DataOtrzymania = daneDokumentu.DataOtrzymania;
		}
		else
		{
			dok.DataOtrzymania = daneDokumentu.Data;
		}

		if (UstawieniaImportu.DataRecznie)
		{
			if (daneDokumentu.Data != null)
			{
				dok.DataWystawienia = UstawieniaImportu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}
		}
		else
		{
			if (daneDokumentu.DataWystawienia != null)
			{
				dok.DataWystawienia = daneDokumentu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
			}
		}

		if (daneDokumentu.DataZakonczeniaDostawy != null)
		{
			dok.DataZakonczeniaDostawy = daneDokumentu.DataZakonczeniaDostawy;
		}

		dok.NumerOryginalny = daneDokumentu.OrgNumerDokument;

		dok.Uwagi = daneDokumentu.Uwagi;

		if (UstawieniaImportu.SkutekMag == EskutekMagazynowy.Wycofaj)
		{
			dok.StatusDokumentu = SubiektDokumentStatusEnum.gtaSubiektDokumentStatusWycofany;
		}

		return dok;
	}

	/// <summary>
	/// Builds a document from a list of product names, splitting BruttoRazem evenly across one-unit
	/// lines. It assigns the source invoice number as the Subiekt number, and throws if a name is
	/// not found or the number is refused.
	/// </summary>
	public static InsERT.SuDokument PrzygotujDokumentDlazenvaNia(EtypDokumentuGT typDok, PreObjects.PreDokument daneDokumentu, int khFV, List<string> pozycjeNazwy)
	{
		InsERT.TowaryManager twManager = sub.TowaryManager;		

		InsERT.SuDokument dok = UtworzDokument(typDok);
		dok.KontrahentId = khFV;
		dok.LiczonyOdCenBrutto = true;
		InsERT.SuPozycje wiersze = dok.Pozycje;

		for (int i = 0; i < pozycjeNazwy.Count(); i++)
		{
			InsERT.Towar tw = null;

			// The lookup is by exact tw_Nazwa, returning -1 when no product has that name, so tw
			// stays null and the loop throws.
			int idTw = PobierzIdTowaru(pozycjeNazwy[i]);

			if(idTw > -1)
			{
				tw = twManager.WczytajTowar(idTw);
			}

			if (tw != null)
			{
				InsERT.SuPozycja poz = wiersze.Dodaj(tw);
				{
					// Each line gets an equal share: a BruttoRazem of 90 over 3 names gives each
					// one-unit line a gross price of 30.
					poz.CenaBruttoPrzedRabatem = daneDokumentu.BruttoRazem / pozycjeNazwy.Count();
					poz.IloscJm = 1;
				}
				tw.Zamknij();
			}
			else
			{
				throw new System.SystemException("Nie znaleziono potrzebnej usuługi o nazwie \"" + pozycjeNazwy[i] + "\" w bazie Subiekta.");
			}
		}

		// AutoPrzeliczanie is not toggled here, so Przelicz runs over lines added with Subiekt's
		// default setting.
		dok.Przelicz();

		// The end-of-delivery date is always set to the same value as the issue date.
		if (UstawieniaImportu.DataRecznie)
		{
			if (daneDokumentu.Data != null)
			{
				dok.DataWystawienia = UstawieniaImportu.DataWystawienia;
				dok.DataZakonczeniaDostawy = UstawieniaImportu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
				dok.DataZakonczeniaDostawy = daneDokumentu.Data;
			}
		}
		else
		{
			if (daneDokumentu.DataWystawienia != null)
			{
				dok.DataWystawienia = daneDokumentu.DataWystawienia;
				dok.DataZakonczeniaDostawy = daneDokumentu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
				dok.DataZakonczeniaDostawy = daneDokumentu.Data;
			}
		}

		// The credit term is taken from DataPlatnosci with no comparison to the issue date, and
		// its amount is the full recalculated gross.
		dok.PlatnoscKredytTermin = daneDokumentu.DataPlatnosci;
		dok.PlatnoscKredytKwota = dok.WartoscBrutto;

		if (UstawieniaImportu.SkutekMag == EskutekMagazynowy.Wycofaj)
		{
			dok.StatusDokumentu = SubiektDokumentStatusEnum.gtaSubiektDokumentStatusWycofany;
		}

		// The number is assigned last, after all other fields. A rejection, for example a number
		// already used in Subiekt, is rethrown with the number in the message.
		try
		{
			dok.Numer = daneDokumentu.NumerFaktury;
		}
		catch(Exception ex)
		{
			throw new System.Exception("Błąd przy nadawaniu numeru: " + daneDokumentu.NumerFaktury + ". Być może już istnieje o takim w Subiekcie.\n\n" + ex.Message);
		}

		return dok;
	}

	/// <summary>
	/// Same even-split construction as the previous builder, but each product is loaded directly
	/// with the list string. The payment falls due seven days after Data, and the number is
	/// assigned together with its extension part.
	/// </summary>
	public static InsERT.SuDokument PrzygotujDokumentDlaObnolix(EtypDokumentuGT typDok, PreObjects.PreDokument daneDokumentu, int khFV, List<string> pozycjeNazwy)
	{
		InsERT.TowaryManager twManager = sub.TowaryManager;

		InsERT.SuDokument dok = UtworzDokument(typDok);
		dok.KontrahentId = khFV;
		dok.LiczonyOdCenBrutto = true;
		InsERT.SuPozycje wiersze = dok.Pozycje;

		for (int i = 0; i < pozycjeNazwy.Count(); i++)
		{
			InsERT.Towar tw = twManager.WczytajTowar(pozycjeNazwy[i]);

			if (tw != null)
			{
				InsERT.SuPozycja poz = wiersze.Dodaj(tw);
				{
					poz.CenaBruttoPrzedRabatem = daneDokumentu.BruttoRazem / pozycjeNazwy.Count();
					poz.IloscJm = 1;
				}
				tw.Zamknij();
			}
			else
			{
				throw new System.SystemException("Nie znaleziono potrzebnej usuługi o nazwie \"" + pozycjeNazwy[i] + "\" w bazie Subiekta.");
			}
		}

		dok.Przelicz();

		if (UstawieniaImportu.DataRecznie)
		{
			if (daneDokumentu.Data != null)
			{
				dok.DataWystawienia = UstawieniaImportu.DataWystawienia;
				dok.DataZakonczeniaDostawy = UstawieniaImportu.DataWystawienia;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
				dok.DataZakonczeniaDostawy = daneDokumentu.Data;
			}
		}
		else
		{
			if (daneDokumentu.DataWystawienia != null)
			{
				dok.DataWystawienia = daneDokumentu.DataWystawienia;
				dok.DataSprzedazy = daneDokumentu.DataZakonczeniaDostawy;
			}
			else
			{
				dok.DataWystawienia = daneDokumentu.Data;
				dok.DataZakonczeniaDostawy = daneDokumentu.DataZakonczeniaDostawy;
			}
		}

		// Data must not be null here: Value on an empty nullable throws InvalidOperationException.
		// For example, a Data on day D gives a payment term of day D+7.
		dok.PlatnoscKredytTermin = daneDokumentu.Data.Value.AddDays(7);
		dok.PlatnoscKredytKwota = dok.WartoscBrutto;

		if (UstawieniaImportu.SkutekMag == EskutekMagazynowy.Wycofaj)
		{
			dok.StatusDokumentu = SubiektDokumentStatusEnum.gtaSubiektDokumentStatusWycofany;
		}

		try
		{
			dok.Numer = daneDokumentu.NumerFaktury;
			dok.NumerRozszerzenie = daneDokumentu.NumerFakturyDodatkowaCzesc;
		}
		catch (Exception ex)
		{
			string err = ex.Message;
			// When the COM error text, with its localized HRESULT prefix removed, contains this
			// code, the message is replaced by a fixed one about an invalid number before
			// rethrowing.
			if (err.Replace("Wyjątek od HRESULT: ", "").Contains("0x80040F89"))
			{
				err = "Podany numer jest niepoprawny.";
			}
			throw new System.Exception("Błąd przy nadawaniu numeru: " + daneDokumentu.NumerFaktury + ". " + err);
		}

		return dok;
	}

	/// <summary>
	/// Ends the Subiekt session and closes the ADODB connection, ignoring failures from either,
	/// then nulls both handles. After this, UstawHelper must run again before any other member is
	/// used.
	/// </summary>
	public static void ZamknijPolaczenia()
	{
		try{
			sub.Zakoncz();
		}
		catch(Exception e)
		{

		}
		sub = null;

		try{
			subConn.Close();
		}
		catch (Exception e)
		{

		}		
		subConn = null;

	}

	/// <summary>
	/// Maps the display text of a document kind to the matching Dodaj call. The text must match a
	/// case exactly, including the symbol in brackets; any other text returns null.
	/// </summary>
	public static InsERT.SuDokument UtworzDokument(string rodzaj)
	{
		InsERT.SuDokumentyManager dokManager = sub.SuDokumentyManager;
		InsERT.SuDokument dok = null;

		switch (rodzaj)
		{
			case "(FM) Faktura marża":
				dok = dokManager.DodajFM();
				break;
			case "(FS) Faktura sprzedaży":
				dok = dokManager.DodajFS();
				break;
			case "(FZ) Faktura zakupu":
				dok = dokManager.DodajFZ();
				break;
			case "(RZ) Rachunek zakupu":
				dok = dokManager.DodajRZ();
				break;

			case "(RS) Rachunek sprzedaży":
				dok = dokManager.DodajRS();
				break;

			case "(MM) Przesunięcie międzymagazynowe":
				dok = dokManager.DodajMM();
				break;
			case "(PZ) Przyjęcie zewnętrzne":
				dok = dokManager.DodajPZ();
				break;
			case "(PZv) Przyjęcie zewnętrzne z VAT":
				dok = dokManager.DodajPZv();
				break;
			case "(WZ) Wydanie zewnętrzne":
				dok = dokManager.DodajWZ();
				break;
			case "(WZv) Wydanie zewnętrzne z VAT":
				dok = dokManager.DodajWZv();
				break;
			case "(PW) Przychód wewnętrzny":
				dok = dokManager.DodajPW();
				break;

			case "(RW) Rozchód wewnętrzny":
				dok = dokManager.DodajRW();
				break;
			// For customer orders, stock reservation follows UstawieniaImportu.RezerwujStany.
			case "(ZK) Zamówienie od klienta":
				dok = dokManager.DodajZK();

				if (UstawieniaImportu.RezerwujStany)
				{
					dok.Rezerwacja = true;
				}
				else
				{
					dok.Rezerwacja = false;
				}
				break;
			case "(PA) Paragon detaliczny":
				dok = dokManager.DodajPA();
				break;
			case "(PAi) Paragon imienny":
				dok = dokManager.DodajPAi();
				break;
			case "(FSz) Faktura sprzedaży zbiorcza":
				dok = dokManager.DodajFSz();
				break;
		}

		return dok;
	}
	/// <summary>
	/// Enum-keyed version covering only the seven listed types; any other value returns null.
	/// Customer orders take their reservation flag from the settings, as in the string version.
	/// </summary>
	public static InsERT.SuDokument UtworzDokument(EtypDokumentuGT typDokumentu)
	{
		InsERT.SuDokumentyManager dokManager = sub.SuDokumentyManager;
		InsERT.SuDokument dok = null;

		switch (typDokumentu)
		{
			case EtypDokumentuGT.Faktura_VAT_Sprzedazy:
				dok = dokManager.DodajFS();
				break;
			case EtypDokumentuGT.Faktura_Zakupu:
				dok = dokManager.DodajFZ();
				break;
			case EtypDokumentuGT.Zamowienie_Klienta:
				dok = dokManager.DodajZK();

				dok.Rezerwacja = UstawieniaImportu.RezerwujStany;
				break;
			case EtypDokumentuGT.Paragon:
				dok = dokManager.DodajPA();
				break;
			case EtypDokumentuGT.Paragon_Imienny:
				dok = dokManager.DodajPAi();
				break;
			case EtypDokumentuGT.WZ:
				dok = dokManager.DodajWZ();
				break;
			case EtypDokumentuGT.WZ_VAT:
				dok = dokManager.DodajWZv();
				break;
		}

		return dok;
	}

	/// <summary>
	/// Same mapping keyed by the EtypDokumentu enum. This overload never sets the reservation flag
	/// on ZK, unlike the other two.
	/// </summary>
	public static InsERT.SuDokument UtworzDokument(EtypDokumentu typDokumentu)
	{
		InsERT.SuDokumentyManager dokManager = sub.SuDokumentyManager;
		InsERT.SuDokument dok = null;

		if(typDokumentu == EtypDokumentu.Faktura_VAT_Sprzedazy)
		{
			dok = dokManager.DodajFS();
		}
		else if (typDokumentu == EtypDokumentu.Zamowienie_Klienta)
		{
			dok = dokManager.DodajZK();			
		}
		else if (typDokumentu == EtypDokumentu.Paragon)
		{
			dok = dokManager.DodajPA();
		}
		else if (typDokumentu == EtypDokumentu.Paragon_Imienny)
		{
			dok = dokManager.DodajPAi();
		}
		else if (typDokumentu == EtypDokumentu.WZ)
		{
			dok = dokManager.DodajWZ();
		}
		else if (typDokumentu == EtypDokumentu.WZ_VAT)
		{
			dok = dokManager.DodajWZv();
		}

		return dok;
	}

	/// <summary>
	/// Returns the id of the first document whose original number is exactly numer_oryginalny or
	/// that number followed by a bracketed suffix, optionally of one dok_Typ. It returns -1 when
	/// none is found or when anything fails, because errors are swallowed.
	/// </summary>
	public static int Dokumenty_ZnajdzWgNrOryg(string numer_oryginalny, string typDok = null)
	{
		int idDokumentu = -1;

		try
		{
			numer_oryginalny = numer_oryginalny.Replace("'", "''");

			ADODB.Recordset rs = new ADODB.Recordset();
			// The two branches are bracketed so that the type filter applies to both.
			string sql = "SELECT dok_Id FROM dok__Dokument WHERE (dok_NrPelnyOryg = '" + numer_oryginalny + "' or dok_NrPelnyOryg like '" + numer_oryginalny + "(%)')";
			// typDok must be integer text. Text such as "abc" makes int.Parse throw, which the
			// catch turns into -1, the same result as not found.
			if(typDok != null)
			{
				sql += " and dok_Typ = " + int.Parse(typDok);
			}
			rs.CursorLocation = CursorLocationEnum.adUseClient;
			rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
			// The loop reads one row and leaves, so with several matches only the first returned
			// by the database is used.
			while (!rs.EOF)
			{
				idDokumentu = rs.Fields["dok_Id"].Value;
				break;
			}
			rs.Close();
		}
		catch(Exception e)
		{

		}

		return idDokumentu;
	}

	/// <summary>
	/// Returns the ids of all documents whose remarks contain the text, optionally filtered by
	/// type. An empty or null input returns an empty list. An error mid-read is swallowed and
	/// returns whatever ids were collected before it.
	/// </summary>
	public static List<int> Dokumenty_ZnajdzWgUwag(string uwagi, string typDok = null)
	{
		List<int> lista = new List<int>();

		if(uwagi != null && uwagi != "")
		{
			int idDokumentu = -1;

			try
			{
				uwagi = uwagi.Replace("'", "''");

				ADODB.Recordset rs = new ADODB.Recordset();
				string sql = "SELECT dok_Id FROM dok__Dokument WHERE (dok_Uwagi = '" + uwagi + "' or dok_Uwagi like '%" + uwagi + "%')";
				if (typDok != null)
				{
					sql += " and dok_Typ = " + int.Parse(typDok);
				}
				rs.CursorLocation = CursorLocationEnum.adUseClient;
				rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
				while (!rs.EOF)
				{
					idDokumentu = rs.Fields["dok_Id"].Value;
					lista.Add(idDokumentu);
					rs.MoveNext();
				}
				rs.Close();
			}
			catch (Exception e)
			{

			}
		}

		return lista;
	}

	/// <summary>
	/// Lists the bank accounts whose rb_TypObiektu is 0, passing id, name and the primary flag to
	/// each Rachunek.
	/// </summary>
	public static List<Rachunek> PobierzRachunkiPodmiotu()
	{
		List<Rachunek> rachunki = new List<Rachunek>();

		ADODB.Recordset rs = new ADODB.Recordset();
		string sql = "SELECT rb_Id, rb_Nazwa, rb_IdWaluty, rb_Podstawowy FROM rb__RachBankowy WHERE rb_TypObiektu = 0";
		rs.CursorLocation = CursorLocationEnum.adUseClient;
		rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
		while (!rs.EOF)
		{
			rachunki.Add(new Rachunek(rs.Fields["rb_Id"].Value, rs.Fields["rb_Nazwa"].Value.ToString(), rs.Fields["rb_Podstawowy"].Value));
			rs.MoveNext();
		}
		rs.Close();

		return rachunki;
	}

	/// <summary>
	/// Returns the ids of entries of nzf_Typ 39 for the contractor whose value equals kwota
	/// exactly. Commas are turned into dots for the SQL literal, so 12,50 from a comma-decimal
	/// culture is sent as 12.50.
	/// </summary>
	public static List<int> PobierzIdRozrachunku(int idKontrahenta, decimal kwota)
	{
		List<int> figury = new List<int>();

		ADODB.Recordset rs = new ADODB.Recordset();
		string sql = "SELECT nzf_Id FROM nz__Finanse WHERE nzf_IdObiektu = " + idKontrahenta + " AND nzf_Typ = 39 AND nzf_Wartosc = " + kwota.ToString().Replace(",", ".");
		rs.CursorLocation = CursorLocationEnum.adUseClient;
		rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

		int idFigury = -1;

		while (!rs.EOF)
		{
			idFigury = rs.Fields["nzf_Id"].Value;
			figury.Add(idFigury);
			rs.MoveNext();
		}

		rs.Close();

		return figury;
	}

	/// <summary>
	/// Entries of type 39 for the contractor with a positive value, oldest nzf_Data first.
	/// </summary>
	public static List<int> PobierzNierozliczoneRozrachunki(int idKontrahenta)
	{
		List<int> figury = new List<int>();

		ADODB.Recordset rs = new ADODB.Recordset();
		string sql = "SELECT nzf_Id FROM nz__Finanse WHERE nzf_IdObiektu = " + idKontrahenta + " AND nzf_Typ = 39 AND nzf_Wartosc > 0 ORDER BY nzf_Data";
		rs.CursorLocation = CursorLocationEnum.adUseClient;
		rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

		int idFigury = -1;

		while (!rs.EOF)
		{
			idFigury = rs.Fields["nzf_Id"].Value;
			figury.Add(idFigury);
			rs.MoveNext();
		}

		rs.Close();

		return figury;
	}

	/// <summary>
	/// Entries of type 19 for the contractor whose repaid amount is still below their value, oldest
	/// first.
	/// </summary>
	public static List<int> PobierzNierozliczoneWplaty(int idKontrahenta)
	{
		List<int> wplaty = new List<int>();

		ADODB.Recordset rs = new ADODB.Recordset();
		string sql = "SELECT nzf_Id FROM nz__Finanse WHERE nzf_IdObiektu = " + idKontrahenta + " AND nzf_Typ = 19 AND nzf_Splata < nzf_Wartosc ORDER BY nzf_Data";
		rs.CursorLocation = CursorLocationEnum.adUseClient;
		rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

		int idFigury = -1;

		while (!rs.EOF)
		{
			idFigury = rs.Fields["nzf_Id"].Value;
			wplaty.Add(idFigury);
			rs.MoveNext();
		}

		rs.Close();

		return wplaty;
	}


	#endregion

	#region Obsługa cech i grup

	/// <summary>
	/// Adds a product feature to the dictionary by reading the next free id from the ins_ident
	/// counter row, inserting the feature under that id, then writing the counter back as id + 1.
	/// It returns false on any error.
	/// </summary>
	public static bool DodajCecheTw(string nazwaCechy)
	{
		TowaryManager twManager = sub.TowaryManager;
		InsERT.Towar tw = twManager.DodajTowar();
		InsERT.SuCechy sucecha = tw.Cechy;

		ADODB.Recordset rs = new ADODB.Recordset();
		try
		{
			// If the counter row is missing, no row is read and index stays 0, so the insert uses
			// id 0.
			string sql = "SELECT ido_wartosc FROM ins_ident WHERE ido_nazwa = 'sl_CechaTw'";

			rs.CursorLocation = CursorLocationEnum.adUseClient;
			rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

			int index = 0;

			while (!rs.EOF)
			{
				index = rs.Fields["ido_wartosc"].Value;
				break;
			}

			// The insert is parameterised, so the feature name needs no quote doubling; the
			// parameter is declared as varchar of length 50.
			string sqlCmd = "INSERT INTO sl_CechaTW (ctw_Id,ctw_Nazwa) VALUES(?,?);";
			ADODB.Command cmd = new ADODB.Command();
			cmd.ActiveConnection = subConn;
			cmd.CommandText = sqlCmd;
			cmd.CommandType = CommandTypeEnum.adCmdText;
			ADODB.Parameter param1 = cmd.CreateParameter("ctw_Id", ADODB.DataTypeEnum.adInteger, ADODB.ParameterDirectionEnum.adParamInput, 10000, index);
			cmd.Parameters.Append(param1);
			ADODB.Parameter param2 = cmd.CreateParameter("ctw_Nazwa", ADODB.DataTypeEnum.adVarChar, ADODB.ParameterDirectionEnum.adParamInput, 50, nazwaCechy);
			cmd.Parameters.Append(param2);
			object recordsAffected = Type.Missing;
			object parameters = Type.Missing;
			cmd.Execute(out recordsAffected, ref parameters, (int)ADODB.ExecuteOptionEnum.adExecuteNoRecords);

			// The counter is bumped only after the insert succeeds. A failed insert leaves the
			// counter unchanged.
			ADODB.Command cmd2 = new ADODB.Command();
			cmd2.ActiveConnection = subConn;
			cmd2.CommandText = "UPDATE ins_ident SET ido_wartosc = ? WHERE ido_nazwa = 'sl_CechaTw';";
			cmd2.CommandType = CommandTypeEnum.adCmdText;
			ADODB.Parameter param3 = cmd2.CreateParameter("ido_wartosc", ADODB.DataTypeEnum.adInteger, ADODB.ParameterDirectionEnum.adParamInput, 10000, index + 1);
			recordsAffected = Type.Missing;
			parameters = Type.Missing;
			cmd2.Parameters.Append(param3);
			cmd2.Execute(out recordsAffected, ref parameters, (int)ADODB.ExecuteOptionEnum.adExecuteNoRecords);

			rs.Close();
			tw.Zamknij();
			return true;
		}
		catch (Exception err)
		{
			if (rs != null && rs.State == 1)
			{
				rs.Close();
			}
			tw.Zamknij();
			return false;
		}
	}

	/// <summary>
	/// Same counter-based insert for product groups. Names longer than 50 characters are cut to
	/// their first 50 before insertion.
	/// </summary>
	public static bool DodajGrupeTw(string nazwa)
	{
		if (nazwa.Count() > 50)
		{
			nazwa = nazwa.Substring(0, 50);
		}

		ADODB.Recordset rs = new ADODB.Recordset();
		try
		{
			string sql = "SELECT ido_wartosc FROM ins_ident WHERE ido_nazwa = 'sl_GrupaTw'";

			rs.CursorLocation = CursorLocationEnum.adUseClient;
			rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

			int index = 0;

			while (!rs.EOF)
			{
				index = rs.Fields["ido_wartosc"].Value;
				break;
			}

			string sqlCmd = "INSERT INTO sl_GrupaTW (grt_Id,grt_Nazwa) VALUES(?,?);";
			ADODB.Command cmd = new ADODB.Command();
			cmd.ActiveConnection = subConn;
			cmd.CommandText = sqlCmd;
			cmd.CommandType = CommandTypeEnum.adCmdText;
			ADODB.Parameter param1 = cmd.CreateParameter("grt_Id", ADODB.DataTypeEnum.adInteger, ADODB.ParameterDirectionEnum.adParamInput, 10000, index);
			cmd.Parameters.Append(param1);
			ADODB.Parameter param2 = cmd.CreateParameter("grt_Nazwa", ADODB.DataTypeEnum.adVarChar, ADODB.ParameterDirectionEnum.adParamInput, 50, nazwa);
			cmd.Parameters.Append(param2);
			object recordsAffected = Type.Missing;
			object parameters = Type.Missing;
			cmd.Execute(out recordsAffected, ref parameters, (int)ADODB.ExecuteOptionEnum.adExecuteNoRecords);

			ADODB.Command cmd2 = new ADODB.Command();
			cmd2.ActiveConnection = subConn;
			cmd2.CommandText = "UPDATE ins_ident SET ido_wartosc = ? WHERE ido_nazwa = 'sl_GrupaTw';";
			cmd2.CommandType = CommandTypeEnum.adCmdText;
			ADODB.Parameter param3 = cmd2.CreateParameter("ido_wartosc", ADODB.DataTypeEnum.adInteger, ADODB.ParameterDirectionEnum.adParamInput, 10000, index + 1);
			recordsAffected = Type.Missing;
			parameters = Type.Missing;
			cmd2.Parameters.Append(param3);
			cmd2.Execute(out recordsAffected, ref parameters, (int)ADODB.ExecuteOptionEnum.adExecuteNoRecords);

			rs.Close();
			return true;
		}
		catch (Exception err)
		{
			if (rs != null && rs.State == 1)
			{
				rs.Close();
			}
			return false;
		}
	}

	/// <summary>
	/// Returns the id of the first feature with exactly this name, or -1 when none exists or the
	/// query fails.
	/// </summary>
	public static int PobierzIdCechy(string nazwa)
	{
		int idCechy = -1;

		try
		{
			nazwa = nazwa.Replace("'", "''");

			ADODB.Recordset rs = new ADODB.Recordset();
			string sql = "SELECT ctw_Id FROM sl_CechaTw WHERE ctw_Nazwa = '" + nazwa + "'";
			rs.CursorLocation = CursorLocationEnum.adUseClient;
			rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
			while (!rs.EOF)
			{
				idCechy = rs.Fields["ctw_Id"].Value;
				break;
			}
			rs.Close();
		}
		catch (Exception e)
		{

		}

		return idCechy;
	}

	/// <summary>
	/// Returns the id of the first product group with exactly this name, or -1 when none exists or
	/// the query fails.
	/// </summary>
	public static int PobierzIdGrupy(string nazwa)
	{
		int idGrupy = -1;

		try
		{
			nazwa = nazwa.Replace("'", "''");

			ADODB.Recordset rs = new ADODB.Recordset();
			string sql = "SELECT grt_Id FROM sl_GrupaTw WHERE grt_Nazwa = '" + nazwa + "'";
			rs.CursorLocation = CursorLocationEnum.adUseClient;
			rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
			while (!rs.EOF)
			{
				idGrupy = rs.Fields["grt_Id"].Value;
				break;
			}
			rs.Close();
		}
		catch (Exception e)
		{

		}

		return idGrupy;
	}

	#endregion
		
	/// <summary>
	/// Returns the id of the first product whose tw_Nazwa equals the argument, or -1 when none
	/// matches or the query fails.
	/// </summary>
	public static int PobierzIdTowaru(string opisTowaru)
	{
		int idTw = -1;
		try
		{
			opisTowaru = opisTowaru.Replace("'", "''");

			ADODB.Recordset rs = new ADODB.Recordset();
			string sql = "SELECT tw_Id FROM tw__Towar WHERE tw_Nazwa = '" + opisTowaru + "'";
			rs.CursorLocation = CursorLocationEnum.adUseClient;
			rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
			while (!rs.EOF)
			{
				idTw = rs.Fields["tw_Id"].Value;
				break;
			}
			rs.Close();
		}
		catch (Exception e)
		{

		}

		return idTw;

	}


	/// <summary>
	/// Returns the id of the first visible VAT rate (vat_CzyWidoczna = 1) equal to stawkaVat, or
	/// -1. The decimal is printed with the current culture and any comma turned into a dot, so 8,5
	/// becomes the SQL literal 8.5.
	/// </summary>
	public static int PobierzIdVat(decimal stawkaVat)
	{
		int idVat = -1;
		try
		{
			ADODB.Recordset rs = new ADODB.Recordset();
			string sql = "SELECT vat_Id FROM sl_StawkaVAT WHERE vat_CzyWidoczna = 1 AND vat_Stawka = " + stawkaVat.ToString().Replace(",", ".") + "";
			rs.CursorLocation = CursorLocationEnum.adUseClient;
			rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
			while (!rs.EOF)
			{
				idVat = rs.Fields["vat_Id"].Value;
				break;
			}
			rs.Close();
		}
		catch (Exception e)
		{

		}

		return idVat;
	}

	/// <summary>
	/// Returns true when the given NIP, with dashes removed, equals the company's NIP with dashes
	/// removed, or when it is the literal text demo. It returns false when there is no session or
	/// when anything fails.
	/// </summary>
	public static bool CzyPoprawnyNIP(string nip)
	{
		if (sub != null)
		{
			try
			{
				string nipPodmiotu = "";

				// The NIP from DanePodmiotu is preferred; only when it is null is the database
				// address row queried instead.
				if (sub.DanePodmiotu.NIP != null)
				{
					nipPodmiotu = sub.DanePodmiotu.NIP;
				}
				else
				{
					nipPodmiotu = PobierzNipPodmiotu();
				}

				nipPodmiotu = nipPodmiotu.Replace("-", string.Empty);
				nip = nip.Replace("-", string.Empty);

				if (nipPodmiotu.Equals(nip) || nip.Equals("demo"))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception e)
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Lists payment forms of the given fp_Typ, 0 by default, with their id, name and term.
	/// </summary>
	public static List<FormaPlatnosci> PobierzFormyPlatnosci(int typ = 0)
	{
		List<FormaPlatnosci> formy = new List<FormaPlatnosci>();

		ADODB.Recordset rs = new ADODB.Recordset();
		string sql = "SELECT fp_Id, fp_Nazwa, fp_Termin FROM sl_FormaPlatnosci WHERE fp_Typ = " + typ.ToString() + "";
		rs.CursorLocation = CursorLocationEnum.adUseClient;
		rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
		while (!rs.EOF)
		{
			formy.Add(new FormaPlatnosci(rs.Fields["fp_Id"].Value, rs.Fields["fp_Nazwa"].Value.ToString(), rs.Fields["fp_Termin"].Value));
			rs.MoveNext();
		}
		rs.Close();

		return formy;
	}

	/// <summary>
	/// Lists all document categories and then appends a "brak" entry with id -1, so that entry is
	/// always last.
	/// </summary>
	public static List<KategoriaDokumentu> PobierzKategorieDokumentow()
	{
		List<KategoriaDokumentu> kategorie = new List<KategoriaDokumentu>();

		ADODB.Recordset rs = new ADODB.Recordset();
		string sql = "SELECT kat_Id, kat_Nazwa FROM sl_Kategoria";
		rs.CursorLocation = CursorLocationEnum.adUseClient;
		rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
		while (!rs.EOF)
		{
			kategorie.Add(new KategoriaDokumentu(rs.Fields["kat_Id"].Value, rs.Fields["kat_Nazwa"].Value.ToString()));
			rs.MoveNext();
		}
		rs.Close();

		kategorie.Add(new KategoriaDokumentu(-1, "brak"));

		return kategorie;
	}

	public static List<Magazyn> PobierzMagazyny()
	{
		List<Magazyn> magazyny = new List<Magazyn>();

		ADODB.Recordset rs = new ADODB.Recordset();
		string sql = "SELECT mag_Id, mag_Symbol FROM sl_Magazyn";
		rs.CursorLocation = CursorLocationEnum.adUseClient;
		rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
		while (!rs.EOF)
		{
			// Magazyn is built with the symbol first and the id second, the reverse of the other
			// dictionary classes here.
			magazyny.Add(new Magazyn(rs.Fields["mag_Symbol"].Value.ToString(), rs.Fields["mag_Id"].Value));
			rs.MoveNext();
		}
		rs.Close();

		return magazyny;
	}

	/// <summary>
	/// Lists contractor groups with a "brak" entry of id -1 placed first, ahead of the database
	/// rows. DodajKontrahenta treats that id as "no group".
	/// </summary>
	public static List<GrupaKh> PobierzGrupyKontrahentow()
	{
		List<GrupaKh> grupy = new List<GrupaKh>();

		ADODB.Recordset rs = new ADODB.Recordset();
		string sql = "SELECT grk_Id, grk_Nazwa FROM sl_GrupaKh";
		rs.CursorLocation = CursorLocationEnum.adUseClient;
		rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);

		grupy.Add(new GrupaKh(-1, "brak"));

		while (!rs.EOF)
		{
			grupy.Add(new GrupaKh(rs.Fields["grk_Id"].Value, rs.Fields["grk_Nazwa"].Value.ToString()));
			rs.MoveNext();
		}
		rs.Close();

		return grupy;
	}

	/// <summary>
	/// Returns the NIP from the first address row of type 8, or an empty string when there is none.
	/// </summary>
	public static string PobierzNipPodmiotu()
	{
		string nip = "";

		ADODB.Recordset rs = new ADODB.Recordset();
		string sql = "SELECT adr_Nazwa, adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8";
		rs.CursorLocation = CursorLocationEnum.adUseClient;
		rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
		while (!rs.EOF)
		{
			nip = rs.Fields["adr_NIP"].Value.ToString();
			break;
		}
		rs.Close();

		return nip;
	}

	/// <summary>
	/// Same query as PobierzNipPodmiotu, returning the name column instead, or an empty string when
	/// no row exists.
	/// </summary>
	public static string PobierzNazwaPodmiotu()
	{
		string nazwa = "";

		ADODB.Recordset rs = new ADODB.Recordset();
		string sql = "SELECT adr_Nazwa, adr_NIP FROM adr__Ewid WHERE adr_TypAdresu = 8";
		rs.CursorLocation = CursorLocationEnum.adUseClient;
		rs.Open(sql, subConn, ADODB.CursorTypeEnum.adOpenForwardOnly, ADODB.LockTypeEnum.adLockReadOnly, -1);
		while (!rs.EOF)
		{
			nazwa = rs.Fields["adr_Nazwa"].Value.ToString();
			break;
		}
		rs.Close();

		return nazwa;
	}
}
