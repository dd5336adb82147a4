/*
 * Checks the XML that the serializer builds for a vaccination and for the two kinds of sickness
 * certificate. Each fact seeds catalogue rows in the application databases and event rows in the
 * doctor's database. It then calls the serializer with the doctor, user, patient and record ids
 * and asserts on fragments of the result. Where a record id has no row, the vaccination call gives
 * "" and the certificate calls give null.
 */
using System;
using Xunit;

namespace Backend.Tests.LansaRen
{
    /// <summary>
    /// A vaccination and the INPS and INAIL certificates of patient 10 of doctor 1, through the COM
    /// class's hooks.
    /// </summary>
    public class VaccinazioneCertificatiTests : PracticeDatabases
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so the doctor and patient rows are seeded
        /// before every test.
        /// </summary>
        public VaccinazioneCertificatiTests()
        {
            Doctor();
            Patient();
        }

        [Fact]
        public void VaccinationWithItsGuidWrittenOnceAndReadBack()
        {
            // Risk category R01 is serialized with its regional code 2. Vaccine 5's type 'VAC_016'
            // comes out as Code 016.
            Sql(app, "Data5", "INSERT INTO VacCatRischio VALUES ('R01','2','Malattie croniche'); INSERT INTO Vaccinazioni VALUES (5,'C','VAC_016','Antinfluenzale')");
            // SPEFAR maps AIC 026089019 to the name shown as DisplayName.
            Sql(app, "Ven_Work", "INSERT INTO SPEFAR VALUES (1,'026089019','VAXIGRIP','J07BB02'); INSERT INTO ATC VALUES ('J07BB02','Vaccino influenzale')");
            // Both vaccinations belong to event 30 of patient 10. Number 3 uses an AIC found in
            // SPEFAR, and number 6 uses one that is not.
            Sql(medico, "Venere", "INSERT INTO EVENTI_PRINCIPALE VALUES (30,10,0,'','2023-11-02 10:00:00',''); " +
                                  "INSERT INTO EVENTI_VACCINI VALUES (3,30,5,'[AIC]026089019','L123X','R01','2023','2024',1,'I','BS','C',2,'',NULL), " +
                                  "(6,30,5,'[AIC]099999999','L999X','R01','2023','2024',1,'I','BS','C',1,'',NULL)");

            // The first call fills the vaccination's IDs Code with a GUID.
            string xml = serializer.RegistraVaccinazionePre(1, 1, 10, 3);
            // "<IDs><ID><Code>" is 15 characters long, so the next 36 characters must parse as a
            // GUID, or Guid.Parse throws.
            Guid.Parse(xml.Substring(xml.IndexOf("<IDs><ID><Code>") + 15, 36));
            // A second call gives identical XML, so the GUID is written once and reused.
            Assert.Equal(xml, serializer.RegistraVaccinazionePre(1, 1, 10, 3));
            Assert.Contains("<Code>2</Code><CodeSystemName>CATALOGOREGIONALECATEGORIEDIRISCHIO</CodeSystemName><DisplayName>Malattie croniche</DisplayName>", xml);
            Assert.Contains("<Code>026089019</Code><CodeSystemName>AIC</CodeSystemName><DisplayName>VAXIGRIP</DisplayName>", xml);
            Assert.Contains("<Lotto>L123X</Lotto><Tipologia><ID><Code>016</Code><CodeSystemName>CATALOGOREGIONALETIPOLOGIAVACCINO</CodeSystemName>", xml);
            // Site code BS is written with the display name Braccio sinistro.
            Assert.Contains("<SitoDiSomministrazione><ID><Code>BS</Code><CodeSystemName>CODICEINTERNOAPPLICATIVOCC</CodeSystemName><DisplayName>Braccio sinistro</DisplayName>", xml);
            Assert.Contains("<Dose>2</Dose>", xml);
            // Vaccination 4 has no row, so the result is an empty string.
            Assert.Equal("", serializer.RegistraVaccinazionePre(1, 1, 10, 4));

            // An AIC missing from SPEFAR still yields XML, with the lot and dose taken from the
            // vaccination row.
            string ignoto = serializer.RegistraVaccinazionePre(1, 1, 10, 6);
            Assert.Contains("<Lotto>L999X</Lotto>", ignoto);
            Assert.Contains("<Dose>1</Dose>", ignoto);
        }

        [Fact]
        public void InpsCertificateWithHomeVisitAndReachability()
        {
            // ICD9 row 250 joins code 487 and subcode 1 into 487.1.
            Sql(app, "Data5", "INSERT INTO ICD9 VALUES (250,'487','1','','Influenza con altre manifestazioni respiratorie')");
            // Event 70 points at diagnosis 700, which points at ICD9 row 250, and EVENTI_INPS ties
            // certificate 7 to event 70.
            Sql(medico, "Venere", "INSERT INTO EVENTI_PRINCIPALE VALUES (70,10,700,'','2024-03-04 09:00:00',''); INSERT INTO EVENTI_DIAGNOSI VALUES (700,250,'Influenza'); " +
                                  "INSERT INTO EVENTI_INPS VALUES (7,70,2,NULL); " +
                                  "INSERT INTO CertificatiINPS VALUES (7,'2024-03-04 00:00:00','2024-03-08 00:00:00',2,'',0,1,'PRESSO BIANCHI','VIA MARE','12','70121','BARI','BA')");

            string xml = serializer.GetCertificatoINPS(1, 1, 10, 7);
            Assert.Contains("<Code>487.1</Code><CodeSystemName>ICD9CM</CodeSystemName>", xml);
            Assert.Contains("<AmmalatoDal>2024-03-04T00:00:00</AmmalatoDal>", xml);
            // The usual residence comes from the patient's own address. The reachability block at
            // 172 comes from the certificate row's address columns.
            Assert.Contains("<Diagnosi>Influenza</Diagnosi><DomicilioAbituale><CAP>70100</CAP><Civico>1</Civico><Comune>BARI</Comune><Indirizzo>VIA ROMA</Indirizzo>", xml);
            // Five prognosis days match 4 to 8 March counted inclusively.
            Assert.Contains("<GiorniPrognosi>5</GiorniPrognosi><MalattiaInTurno>false</MalattiaInTurno><Prognosi>2024-03-08T00:00:00</Prognosi>", xml);
            Assert.Contains("<Reperibilita><CAP>70121</CAP><Civico>12</Civico><Comune>BARI</Comune><Indirizzo>VIA MARE</Indirizzo><Nominativo>PRESSO BIANCHI</Nominativo>", xml);
            Assert.Contains("<TipoCertificato>MALATTIA</TipoCertificato><TipoVisita>D</TipoVisita>", xml);
            Assert.Null(serializer.GetCertificatoINPS(1, 1, 10, 8));
        }

        [Fact]
        public void InailCertificateWithRtfNotesAndAbandonmentTime()
        {
            Sql(medico, "Venere", "INSERT INTO EVENTI_PRINCIPALE VALUES (80,10,0,'','2024-05-06 11:00:00',''); " +
                                  "INSERT INTO EVENTI_INAIL VALUES (8,80,1,'2024-05-06 00:00:00','2024-05-05 00:00:00','1899-12-30 14:37:00','2024-05-16 00:00:00',10," +
                                  "'{\\rtf1\\ansi{\\fonttbl{\\f0 Arial;}}\\f0\\fs20 Caduta dalla scala\\par Contusione}','','','',1,0,'')");

            string xml = serializer.GetCertificatoINAIL(1, 1, 10, 8);
            // The RTF note is turned into plain text, with \par becoming a carriage return and
            // line feed; the carriage return is escaped as &#xD;.
            Assert.Contains("<AltreAnnotazioni>Caduta dalla scala &#xD;\n Contusione</AltreAnnotazioni><DataAbbandonoLavoro>2024-05-05T14:37:00</DataAbbandonoLavoro>", xml);
            Assert.Contains("<DataRipresaLavoro>2024-05-16T00:00:00</DataRipresaLavoro>", xml);
            Assert.Contains("<GiorniPrognosi>10</GiorniPrognosi>", xml);
            Assert.Contains("<NaturaCertificato>CONTINUATIVO</NaturaCertificato>", xml);
            Assert.Contains("<PericoloDiVita>true</PericoloDiVita>", xml);
            Assert.Null(serializer.GetCertificatoINAIL(1, 1, 10, 9));
        }
    }
}
