-- The rows that the example needs in the stand-in database: the company record and two customers.
INSERT INTO adr__Ewid (adr_Id, adr_IdObiektu, adr_TypAdresu, adr_Nazwa, adr_NIP) VALUES (1, 1, 8, 'Firma Przykładowa', '123-456-32-18');
INSERT INTO kh__Kontrahent (kh_Id, kh_Symbol) VALUES (1, 'KLIENT1');
INSERT INTO kh__Kontrahent (kh_Id, kh_Symbol) VALUES (2, 'KLIENT2');
INSERT INTO adr__Ewid (adr_Id, adr_IdObiektu, adr_TypAdresu, adr_Nazwa, adr_NIP, adr_Ulica) VALUES (2, 1, 1, 'Klient Pierwszy', '5260250274', 'Długa');
INSERT INTO adr__Ewid (adr_Id, adr_IdObiektu, adr_TypAdresu, adr_Nazwa, adr_NIP, adr_Ulica) VALUES (3, 2, 1, 'Klient Drugi', '7740001454', 'Krótka');
