-- Stand-in for the Subiekt company database: the tables and columns that SGTHelper's SQL and the
-- InsERT stand-in use, with SQL Server's types. Run by the stand-ins when the database has no tables.
CREATE TABLE kh__Kontrahent (kh_Id int PRIMARY KEY, kh_Symbol varchar(20), kh_Typ int, kh_Osoba bit,
  kh_Imie varchar(20), kh_Nazwisko varchar(51), kh_EMail varchar(255), kh_IdGrupa int, kh_AdresDostawy bit);
-- adr_TypAdresu: 1 a customer's main address, 2 its delivery address, 8 the company's own record.
CREATE TABLE adr__Ewid (adr_Id int PRIMARY KEY, adr_IdObiektu int, adr_TypAdresu int, adr_Nazwa varchar(50),
  adr_NazwaPelna varchar(255), adr_NIP varchar(20), adr_Ulica varchar(60), adr_NrDomu varchar(10),
  adr_NrLokalu varchar(10), adr_Kod varchar(8), adr_Miejscowosc varchar(40));
CREATE TABLE tel__Ewid (tel_Id int PRIMARY KEY, tel_IdObiektu int, tel_Numer varchar(35));
CREATE TABLE tw__Towar (tw_Id int PRIMARY KEY, tw_Rodzaj int, tw_Symbol varchar(20), tw_Nazwa varchar(50),
  tw_Opis varchar(255), tw_WWW varchar(255), tw_Uwagi varchar(255), tw_DostSymbol varchar(20),
  tw_JednMiary varchar(10), tw_JednMiarySprz varchar(10), tw_PodstKodKresk varchar(20), tw_IdVatSp int,
  tw_Cena money, tw_Pole1 varchar(50), tw_Pole2 varchar(50), tw_Pole3 varchar(50), tw_Pole4 varchar(50),
  tw_Pole5 varchar(50), tw_Pole6 varchar(50), tw_Pole7 varchar(50), tw_Pole8 varchar(50));
CREATE TABLE dok__Dokument (dok_Id int PRIMARY KEY, dok_Typ int, dok_OdbiorcaId int, dok_WartBrutto money,
  dok_Uwagi varchar(500), dok_DataWyst datetime, dok_NrPelnyOryg varchar(30));
-- nzf_Typ: 39 a receivable, 40 a liability, 19 a payment.
CREATE TABLE nz__Finanse (nzf_Id int PRIMARY KEY, nzf_Typ int, nzf_IdObiektu int, nzf_Wartosc money,
  nzf_Splata money, nzf_Waluta varchar(3), nzf_Data datetime, nzf_TerminPlatnosci datetime,
  nzf_NumerObcy varchar(50));
CREATE TABLE rb__RachBankowy (rb_Id int PRIMARY KEY, rb_TypObiektu int, rb_Nazwa varchar(50),
  rb_IdWaluty varchar(3), rb_Podstawowy bit);
CREATE TABLE sl_StawkaVAT (vat_Id int PRIMARY KEY, vat_Stawka money, vat_CzyWidoczna bit);
CREATE TABLE sl_FormaPlatnosci (fp_Id int PRIMARY KEY, fp_Typ int, fp_Nazwa varchar(50), fp_Termin int);
CREATE TABLE sl_Kategoria (kat_Id int PRIMARY KEY, kat_Nazwa varchar(50));
CREATE TABLE sl_Magazyn (mag_Id int PRIMARY KEY, mag_Symbol varchar(20));
CREATE TABLE sl_GrupaKh (grk_Id int PRIMARY KEY, grk_Nazwa varchar(50));
CREATE TABLE sl_CechaTw (ctw_Id int PRIMARY KEY, ctw_Nazwa varchar(50));
CREATE TABLE sl_GrupaTw (grt_Id int PRIMARY KEY, grt_Nazwa varchar(50));
CREATE TABLE ins_ident (ido_nazwa varchar(50) PRIMARY KEY, ido_wartosc int);
INSERT INTO ins_ident VALUES ('sl_CechaTw', 1);
INSERT INTO ins_ident VALUES ('sl_GrupaTw', 1);
