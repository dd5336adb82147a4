/*
 * Fills the practice and application databases with coded records, calls the serializer's
 * GetPatientSummary and checks fragments of the returned XML. Once requires a fragment to occur
 * exactly once, so a record repeated by a join or placed in two sections fails just as a missing
 * one does. The constructor adds doctor 1, patient 10 and patient 20, who has only base registry
 * data; patient 99 is never inserted. The first test covers every section of a full record, the
 * empty sections of patient 20, the nil subject of an unknown patient and a summary with no region
 * row. The second test checks that each certificate row becomes its own document.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Backend.Tests.LansaRen
{
    /// <summary>
    /// The patient summary of the COM class: every section of a full record, of an empty one and
    /// of an unknown patient; lists of several rows giving one document each.
    /// </summary>
    public class PatientSummaryTests : PracticeDatabases
    {
        public PatientSummaryTests()
        {
            Doctor();
            Patient();
            Sql(medico, "Venere", "INSERT INTO Regioni VALUES ('160','X'); " +
                "INSERT INTO ARCHIVIO VALUES (20,'NERI','LUCA','M','1990-01-01','2010-01-01','','ASL BARI',0,'VIA PO 2','BARI','BA','70100'); " +
                "INSERT INTO INF_GEN VALUES (20,'NRELCU90A01A662X','BARI',NULL,'','','','','','','')");
        }

        static void Once(string xml, string fragment)
        {
            // Regex.Escape makes the fragment match literally, as fragments contain '.' in codes
            // such as 401.9.
            Assert.Equal(1, Regex.Matches(xml, Regex.Escape(fragment)).Count);
        }

        [Fact]
        public void SummaryHoldsEachRecordOnceWithItsOwnValues()
        {
            Sql(app, "Ven_Work", "INSERT INTO STATOCIV VALUES ('2','Coniugata'); INSERT INTO SCOLAR VALUES ('3','Diploma'); INSERT INTO PROFES VALUES ('12','Impiegata'); " +
                "INSERT INTO DEFCAMPI VALUES ('H','emogruppo',1,1,'EMO'),('H','tabagismo',2,1,'FUMO'),('H','allatamento',3,1,'ALL'),('H','numgrav',4,1,''); " +
                "INSERT INTO ANAMNESI VALUES ('EMO','A','A'),('FUMO','1','Fumatrice'),('ALL','1','Materno'); " +
                "INSERT INTO ALLERGIE VALUES ('GRAMINACEE','6','Phleum pratense'),('ALIMENTI','3','Arachidi'); " +
                "INSERT INTO ICD9 VALUES ('401.9','Ipertensione essenziale'),('250.0','Diabete mellito'),('487.1','Influenza'); " +
                "INSERT INTO SPEFAR VALUES (5,'012345678','ENAPREN','C09AA02'),(6,'026089019','VAXIGRIP','J07BB02'); INSERT INTO ATC VALUES ('C09AA02','Enalapril'); " +
                "INSERT INTO Vacciz VALUES (14,'Antinfluenzale','J07BB',''),(3,'Antitetanica','J07AM',''); INSERT INTO TAB_BRANCHE VALUES ('C01','Cardiologia')");
            Sql(medico, "Venere", "INSERT INTO ESAME_OB VALUES (10,'H','A112',NULL),(10,'X','05' || replace(hex(zeroblob(23)),'00','99') || '02',NULL); " +
                "INSERT INTO PROBLEMS VALUES (10,'','401.9',1,'2020-01-01',NULL),(10,'','250.0',3,'2019-06-01',NULL),(10,'Frattura polso','',2,'2018-03-01','2018-05-01'); " +
                "INSERT INTO FARM_TERAPIE VALUES (10,5,'2024-01-01',NULL,'1 cp al mattino'); " +
                "INSERT INTO ESA_OB VALUES (10,'2024-01-10',150,95),(10,'2024-02-10',135,85); " +
                "INSERT INTO ANTINFLUENZA VALUES (10,NULL,'2023-10-15','2023-10-15',0,1,'026089019',1,1,1,2,'','LOT-FLU',NULL,NULL,NULL); " +
                "INSERT INTO PAZVAC VALUES (10,NULL,'3','2022-05-10','2022-05-10',0,0,'',2,1,1,1,'richiamo','LOT-TET',NULL,NULL,NULL), " +
                "(10,NULL,'3','2021-04-01','2021-04-03',0,0,'099999999',1,1,1,1,'','LOT-IGNOTO',NULL,NULL,NULL); " +
                "INSERT INTO VISITAPROBL VALUES (10,'2024-02-10',3,0,'Controllo pressione',''); " +
                "INSERT INTO RIEPIL VALUES (1,10,1,501,'2024-01-05','','',1,'','',0,''),(2,10,0,5,'2024-01-20','401.9','',2,'13','1 cp',1,''), " +
                "(3,10,2,502,'2024-02-10','','Dolore toracico',1,'','',0,''),(4,10,8,503,'2024-02-11','','Lombalgia',0,'','',0,''), " +
                "(5,10,9,504,'2024-02-12','','Ferita',0,'','',0,''),(11,10,40,0,'2024-03-04','','',0,'','',0,''),(12,10,40,0,'2024-04-08','','',0,'','',0,''), " +
                "(13,10,41,0,'2024-05-06','','',0,'','',0,''); " +
                "INSERT INTO Riepil2 VALUES (501,'90271','','Glicemia','','2024-01-10','98','mg/dl'),(502,'897','','Visita cardiologica','C01',NULL,'',''), " +
                "(503,'','','Riposo assoluto','',NULL,'',''),(504,'P001','','Medicazione semplice','',NULL,'',''); " +
                "INSERT INTO SUGGERIT VALUES (1,'',0),(2,'',0),(3,'B',0),(4,'D',0),(5,'',0); " +
                "INSERT INTO EVENTI_INPS VALUES (11,0,2,'11111111-1111-1111-1111-111111111111'),(12,0,2,'22222222-2222-2222-2222-222222222222'),(40,0,2,NULL); " +
                "INSERT INTO CERT_INPS VALUES (11,'2024-03-04','2024-03-08','Sindrome influenzale','Influenza','487.1','',0,0,'','','','','',''), " +
                "(12,'2024-04-08','2024-04-09','Gastroenterite','','','',0,1,'PRESSO BIANCHI','VIA MARE','12','70121','BARI','BA'); " +
                "INSERT INTO CERT_INAIL VALUES (13,'2024-05-06','2024-05-05 14:37:00','2024-05-16',1,'Contusione ginocchio','Caduta dalla scala','','','',0,0,'')");

            string xml = serializer.GetPatientSummary(1, 1, 10);
            Once(xml, "<StatoCivile><ID><Code>2</Code><CodeSystemName>CODICEINTERNOAPPLICATIVOCC</CodeSystemName><DisplayName>Coniugata</DisplayName>");
            Once(xml, "<GruppoSanguigno><ID><Code>A</Code>");
            Once(xml, "<DisplayName>Fumatrice</DisplayName>");
            Once(xml, "<Allattamento><ID><Code>1</Code><CodeSystemName>allatamento</CodeSystemName><DisplayName>Materno</DisplayName>");
            Once(xml, "<NumeroGravidanze>2</NumeroGravidanze>");
            // Allergy rows carry no reaction, so Reazione is written as nil and the category goes
            // into Annotazioni.
            Once(xml, "<Annotazioni>GRAMINACEE</Annotazioni><Reazione i:nil=\"true\"/><Sostanza><IDs><ID><Code>6</Code>");
            Once(xml, "<Annotazioni>ALIMENTI</Annotazioni><Reazione i:nil=\"true\"/><Sostanza><IDs><ID><Code>3</Code>");
            Once(xml, "<DataInizio>2019-06-01T00:00:00</DataInizio><Problema><IDs><ID><Code>250.0</Code>");
            // A problem with free text and no ICD9 code is reported under NONSPECIFICATO with an
            // empty code and its closing date.
            Once(xml, "<DataChiusura>2018-05-01T00:00:00</DataChiusura><DataInizio>2018-03-01T00:00:00</DataInizio><Problema><IDs><ID><Code/><CodeSystemName>NONSPECIFICATO</CodeSystemName><DisplayName>Frattura polso</DisplayName>");
            Once(xml, "<DataRilevazione>2024-01-10T00:00:00</DataRilevazione><Esito>98</Esito>");
            Once(xml, "<DataInizio>2024-01-01T00:00:00</DataInizio><Farmaco><IDs><ID><Code>012345678</Code>");
            // Of the two blood pressure rows, this checks the second reading and its values.
            Once(xml, "<DataRilevazione>2024-02-10T00:00:00</DataRilevazione><Diastolica>85</Diastolica><Sistolica>135</Sistolica>");
            Once(xml, "<Lotto>LOT-FLU</Lotto><Tipologia><ID><Code>14</Code>");
            Once(xml, "<Lotto>LOT-TET</Lotto><Tipologia><ID><Code>3</Code>");
            // Of the two dates of the tetanus row, the second one is the date of administration.
            Once(xml, "<DataEffettuazione>2021-04-03T00:00:00</DataEffettuazione>");
            Once(xml, "<Tipo><ID><Code>099999999</Code><CodeSystemName>CATALOGOREGIONALETIPOVACCINO</CodeSystemName><DisplayName/></ID></Tipo><Lotto>LOT-IGNOTO</Lotto>");
            Once(xml, "<DataPrestazione>2024-02-10T00:00:00</DataPrestazione><IpotesiDiagnostica i:nil=\"true\"/><Problema i:nil=\"true\"/><TipoAccesso>05</TipoAccesso>");
            Once(xml, "<NotaAIFA>13</NotaAIFA>");
            Once(xml, "<Code>89.7</Code><CodeSystemName>NOMENCLATORENAZIONALEPRESTAZIONI</CodeSystemName><DisplayName>Visita cardiologica</DisplayName></ID></IDs><Branche><Branca><IDs><ID><Code>C01</Code>");
            Once(xml, "<TestoRicetta>Riposo assoluto</TestoRicetta>");
            Once(xml, "<Code>P001</Code><CodeSystemName>CODICEINTERNOAPPLICATIVOCC</CodeSystemName><DisplayName>Medicazione semplice</DisplayName>");
            Once(xml, "<Code>11111111-1111-1111-1111-111111111111</Code><CodeSystemName>CODICEINTERNOAPPLICATIVOCC</CodeSystemName><DisplayName/></ID></IDs><Problemi><Problema><IDs><ID><Code>487.1</Code>");
            Once(xml, "<Diagnosi>Sindrome influenzale</Diagnosi>");
            Once(xml, "<Code>22222222-2222-2222-2222-222222222222</Code>");
            Once(xml, "<Diagnosi>Gastroenterite</Diagnosi><DomicilioAbituale i:nil=\"true\"/><GiornataLavorata>true</GiornataLavorata><GiorniPrognosi>2</GiorniPrognosi>");
            // The second CERT_INAIL date, with its time, is the date work was left.
            Once(xml, "<AltreAnnotazioni>Caduta dalla scala</AltreAnnotazioni><DataAbbandonoLavoro>2024-05-05T14:37:00</DataAbbandonoLavoro>");

            string empty = serializer.GetPatientSummary(1, 1, 20);
            Assert.Contains("<Code>NRELCU90A01A662X</Code>", empty);
            // A patient with only base data still gets every section, written as empty elements.
            Assert.Contains("<Allergie/><AltriCertificati/><AnamnesiFisiologica/><AnamnesiGenerale><AttoClinico i:type=\"Osservazione\"><IDs/><Problemi/><Slots/><Dati><Identifiable i:type=\"AnamnesiGenerale\"><IDs/><Istruzione/><Professione/><StatoCivile/>", empty);
            // Apart from AnamnesiGenerale, no typed Identifiable may appear for the empty patient.
            Assert.DoesNotContain("<Identifiable i:type=\"", empty.Replace("<Identifiable i:type=\"AnamnesiGenerale\"", ""));
            // Patient 99 has no rows, so the subject participant is nil instead of the call
            // failing.
            Assert.Contains("<Partecipante><Ruolo>SOGGETTO</Ruolo><Soggetto i:nil=\"true\"/></Partecipante>", serializer.GetPatientSummary(1, 1, 99));

            // With no region marked the summary is made all the same, its extra services too.
            Sql(medico, "Venere", "DELETE FROM Regioni");
            Once(serializer.GetPatientSummary(1, 1, 10), "<Code>P001</Code><CodeSystemName>CODICEINTERNOAPPLICATIVOCC</CodeSystemName><DisplayName>Medicazione semplice</DisplayName>");
        }

        [Fact]
        public void CertificatesOfEachKindOneDocumentPerRow()
        {
            // Each test starts from freshly created databases, so RIEPIL id 13 can be reused here.
            // Rows of kinds 20 and 21 take their certificate names from RIEPIL3 through the fourth
            // value.
            Sql(medico, "Venere", "INSERT INTO RIEPIL VALUES (13,10,41,0,'2024-05-06','','',0,'','',0,''),(14,10,41,0,'2024-07-01','','',0,'','',0,''), " +
                "(15,10,20,7,'2024-06-01','','',0,'','',0,''),(16,10,21,8,'2024-06-02','','',0,'','',0,''); " +
                "INSERT INTO CERT_INAIL VALUES (13,'2024-05-06','2024-05-05','2024-05-16',1,'Contusione ginocchio','','','','',0,0,''), " +
                "(14,'2024-07-01','2024-06-30','2024-07-02',0,'Distorsione caviglia','','','','',1,0,''); " +
                "INSERT INTO RIEPIL3 VALUES (7,'Certificato di idoneita sportiva'),(8,'Certificato di buona salute')");

            string xml = serializer.GetPatientSummary(1, 1, 10);
            // Prognosis counts from the work-leaving date to the end date, both days included:
            // 2024-05-05 to 2024-05-16 gives 12, and 2024-06-30 to 2024-07-02 gives 3.
            Once(xml, "<Diagnosi>Contusione ginocchio</Diagnosi><EsamiSpecialistici i:nil=\"true\"/><GiorniPrognosi>12</GiorniPrognosi>");
            Once(xml, "<Diagnosi>Distorsione caviglia</Diagnosi><EsamiSpecialistici i:nil=\"true\"/><GiorniPrognosi>3</GiorniPrognosi>");
            Once(xml, "<DataCreazione>2024-06-01T00:00:00</DataCreazione><NomeCertificato>Certificato di idoneita sportiva</NomeCertificato>");
            Once(xml, "<DataCreazione>2024-06-02T00:00:00</DataCreazione><NomeCertificato>Certificato di buona salute</NomeCertificato>");
        }
    }
}
