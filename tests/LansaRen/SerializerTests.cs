/*
 * Checks the serializer's XML output and its parsing of service responses against the practice
 * databases. Most facts first seed rows with Sql into a named database under the application
 * folder (app) or the doctor's folder (medico). They then assert on fragments of the XML that the
 * serializer builds. Other facts feed it hand-written ID and response documents, or check the log
 * files it writes under the application folder.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Backend.Tests.LansaRen
{
    public class SerializerTests : PracticeDatabases
    {
        const string Ns = "xmlns=\"http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model\"";

        [Fact]
        public void DoctorAndSubstituteWithOwner()
        {
            // User 2 has both flags set and is serialized with user 1 as MedicoTitolare. The
            // surname comes from the first word of the name column, and CodiceASL joins the region
            // and ASL columns: '16' and '101' give 160101.
            Sql(app, "Data3", "INSERT INTO UTENTE VALUES (1,0,0,'/archivio','ROSSI MARIO','RSGMQX33L75S853L',16,'101','123456','','',''); " +
                              "INSERT INTO UTENTE VALUES (2,1,1,'','BIANCHI LUCA','BNCLCU70B02F205X',16,'101','654321','','','')");

            // Selects user 2 as the current user, and returns true because that row exists.
            Assert.True(serializer.SetCurrentUser(2));
            string xml = serializer.GetMedico(2);
            Assert.Contains("<Cognome>BIANCHI</Cognome>", xml);
            Assert.Contains("<MedicoTitolare><IDs><ID><Code>RSGMQX33L75S853L</Code>", xml);
            Assert.Contains("<CodiceASL>160101</CodiceASL>", xml);
            // An unknown user id gives null, not an empty document.
            Assert.Null(serializer.GetMedico(99));
        }

        [Fact]
        public void PatientWithExemption()
        {
            Patient();
            // Links patient 10 to exemption 48 with a validity window. 'REGIONE' becomes
            // Provenienza Regionale, and the end date is written as xs:dateTime
            // 2030-12-31T00:00:00.
            Sql(medico, "Venere", "INSERT INTO CRONPAT VALUES (10,48,'2020-01-01 00:00:00','2030-12-31 00:00:00','REGIONE')");
            // The exemption code 048.250 and its description come from ESENTI_NEW in the shared
            // work database.
            Sql(app, "Ven_Work", "INSERT INTO ESENTI_NEW VALUES (48,'048.250','-16-','Diabete mellito'); INSERT INTO ICD9 VALUES ('250','Diabete mellito')");

            string xml = serializer.GetPaziente(10);
            Assert.Contains("<Code>VRDNNA80E44A662Z</Code><CodeSystemName>MEFCF</CodeSystemName>", xml);
            Assert.Contains("<Code>048.250</Code><CodeSystemName>CATALOGOREGIONALEESENZIONI</CodeSystemName><DisplayName>Diabete mellito</DisplayName>", xml);
            Assert.Contains("<Provenienza>Regionale</Provenienza><Scadenza>2030-12-31T00:00:00</Scadenza>", xml);
            // Patient 11 has no row, so the result is null.
            Assert.Null(serializer.GetPaziente(11));
        }

        [Fact]
        public void PrinterSettingsOfTheDoctor()
        {
            // Printer rows for two ids; the settings for id 1 come back as Chiave/Valore slots
            // holding its printer name and paper size.
            Sql(app, "Data3", "INSERT INTO Stampanti VALUES (1,4,'Laser Studio','A5','Cassetto 2',1); INSERT INTO Stampanti VALUES (2,4,'Altra','A4','',1)");

            string xml = serializer.GetPrinterSettings(1);
            Assert.Contains("<Chiave>stPromPaperSize</Chiave><Valore>A5</Valore>", xml);
            Assert.Contains("<Chiave>stPromPrinterName</Chiave><Valore>Laser Studio</Valore>", xml);
        }

        [Fact]
        public void StartAndSigningParametersAndIdParts()
        {
            string start = serializer.GetApplicationStartParameter("VEN01", "123456", "RSGMQX33L75S853L", "2.1", "5.0");
            // The start parameters are a data-contract dictionary whose values are typed
            // xs:string, and the first argument lands under the key appcode.
            Assert.Contains("appcode</d2p1:Key><d2p1:Value xmlns:d4p1=\"http://www.w3.org/2001/XMLSchema\" i:type=\"d4p1:string\">VEN01<", start);
            // A bare bool is serialized as a single data-contract boolean element.
            Assert.EndsWith("<boolean xmlns=\"http://schemas.microsoft.com/2003/10/Serialization/\">true</boolean>", serializer.GetFirmaeInvioParameter(true));

            string id = "<ID " + Ns + "><Code>89.7</Code><CodeSystemName>NOMENCLATORENAZIONALEPRESTAZIONI</CodeSystemName><DisplayName>Visita generale</DisplayName></ID>";
            Assert.Equal("89.7", serializer.GetCodeByID(id));
            Assert.Equal("Visita generale", serializer.GetDisplayNameByID(id));
            // When the Code element cannot be found, the result is an empty string, not null.
            Assert.Equal("", serializer.GetCodeByID("<ID>"));
        }

        [Fact]
        public void ResponseMessagesErrorsAndResult()
        {
            string response = "<IntegraResponse " + Ns + "><Errors><Slot><Chiave>E01</Chiave><Valore>Codice fiscale errato</Valore></Slot>" +
                "<Slot><Chiave>E02</Chiave><Valore>Ricetta scaduta</Valore></Slot></Errors><Messages><Slot><Chiave>NRE</Chiave>" +
                "<Valore> 1600A4000123 </Valore></Slot></Messages><Result>0</Result></IntegraResponse>";

            // The message value is trimmed, so " 1600A4000123 " becomes "1600A4000123". A key
            // absent from Messages gives "".
            Assert.Equal("1600A4000123", serializer.GetMessage(response, "NRE"));
            Assert.Equal("", serializer.GetMessage(response, "IUP"));
            // Each error is written as code, comma and text on separate lines, with "|" between
            // errors. The last line ends with a newline, which leaves a trailing empty element.
            // The key argument does not filter the errors.
            Assert.Equal(new[] { "E01", ",", "Codice fiscale errato", "|", "E02", ",", "Ricetta scaduta", "" },
                serializer.GetErrors(response, "NRE").Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            // Result 0 maps to "true", any other number seen here to "false", and text that is not
            // XML to "".
            Assert.Equal("true", serializer.GetResult(response));
            Assert.Equal("false", serializer.GetResult(response.Replace("<Result>0<", "<Result>3<")));
            Assert.Equal("", serializer.GetResult("non xml"));
        }

        [Fact]
        public void ServiceCodeAndRegionalCatalogue()
        {
            Sql(app, "Data5", "INSERT INTO NOMENCLATORI VALUES (1,'N'); INSERT INTO NOMENCLATORI VALUES (3,'R'); " +
                              "INSERT INTO Prestazioni (Id_Prestazione, ID_NOMENCLATORE) VALUES (7,3); INSERT INTO Prestazioni (Id_Prestazione, ID_NOMENCLATORE) VALUES (8,1)");

            // In this case dots are inserted after the second and fourth characters: 89131 becomes
            // 89.13.1.
            Assert.Equal("89.13.1", serializer.NormalizzaCodicePrestazione("89131"));
            // Service 7 sits on nomenclator 3, whose type is 'R', so it is regional. Service 8 is
            // on an 'N' nomenclator, and service 9 does not exist; both give false.
            Assert.True(serializer.IsPrestazioneCatalogoRegionale(7));
            Assert.False(serializer.IsPrestazioneCatalogoRegionale(8));
            Assert.False(serializer.IsPrestazioneCatalogoRegionale(9));
        }

        [Fact]
        public void PrescriptionGuidWrittenAndReadBack()
        {
            Sql(medico, "Venere", "INSERT INTO EVENTI_RICETTA (Id_Ricetta, Id_Evento) VALUES (5,50)");

            // The column exists in the schema, but no GUID has been written yet for prescription
            // 5.
            Assert.True(serializer.ExistPrescriptionGUID());
            Assert.Null(serializer.GetPrescriptionGUID(5));
            Guid? written;
            // Writes a new GUID for prescription 5 and hands it back through the out parameter;
            // later reads return the same value.
            serializer.WritePrescriptionGUID(5, out written);
            Assert.NotNull(written);
            Assert.Equal(written, serializer.GetPrescriptionGUID(5));
        }

        [Fact]
        public void ErrorsAndMessagesLoggedUnderTheApplicationFolder()
        {
            serializer.ErrorLogger("prova di errore");
            serializer.MessageLogger("Prova", "<a>messaggio</a>");

            DateTime oggi = DateTime.Now;
            // The error log is named from the day, month and year without zero padding, for
            // example 5-3-2024, and each entry quotes the message.
            Assert.Contains("Message: 'prova di errore'", File.ReadAllText(Path.Combine(app, "Log", "LansaRen_ErrorLog_" + oggi.Day + "-" + oggi.Month + "-" + oggi.Year + ".txt")));
            // Each message is written to its own file matched by Log_Prova_*.xml, and its body is
            // the XML exactly as passed.
            Assert.Equal("<a>messaggio</a>", File.ReadAllText(Directory.GetFiles(Path.Combine(app, "Log"), "Log_Prova_*.xml").Single()).Trim());
        }
    }
}
