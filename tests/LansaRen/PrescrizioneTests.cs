/*
 * Exercises the serializer's prescription entry points on rows written directly into the practice
 * and application databases for doctor 1 and patient 10, then checks fragments of the returned
 * XML. Prescrizione links an event to a prescription of a given type and exemption, and each test
 * adds medicines, specialist services or free text around it. Registra runs the SIST path under a
 * WinForms timer that closes and counts any forms opened during the call, so the call is not left
 * waiting on them. Further tests cover a failed GUID update and exemption blocks read from an
 * EsenzMap.ini beside the serializer assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LansaRen;
using Xunit;

namespace Backend.Tests.LansaRen
{
    /// <summary>
    /// The prescription hooks and the exemption blocks of the COM class. Doctor 1 is from region 16,
    /// where specialist prescriptions go through the SIST catalogue check.
    /// </summary>
    public class PrescrizioneTests : PracticeDatabases
    {
        public PrescrizioneTests()
        {
            Doctor();
        }

        void Prescrizione(int id, int evento, int tipoEvento, int esenzione, string note)
        {
            // The flag type is always 1 and the priority always 'B'; only ids, type, exemption and
            // note vary between tests.
            Sql(medico, "Venere", "INSERT INTO EVENTI_PRINCIPALE (Id_Eventi, Id_Paziente, Note) VALUES (" + evento + ",10,'" + note + "'); " +
                                  "INSERT INTO EVENTI_RICETTA (Id_Ricetta, Id_Evento, Id_TipoEvento, Id_FlagTipoPrescrizione, Id_Esenzione, sPriorita) " +
                                  "VALUES (" + id + "," + evento + "," + tipoEvento + ",1," + esenzione + ",'B')");
        }

        [Fact]
        public void PharmaceuticalPrescriptionWithExemptionAndItsPrint()
        {
            // Prescription 1 is of type 1, with exemption 1 on event 100.
            Prescrizione(1, 100, 1, 1, "");
            Sql(medico, "Venere", "INSERT INTO ARCHIVIO (COD_PAZ, COGNOME, NOME) VALUES (10,'VERDI','ANNA'); INSERT INTO INF_GEN (COD_PAZ) VALUES (10); " +
                                  "INSERT INTO EVENTI_ESENZIONI (Id_Esenzione, Id_Evento, Id_TblEsenzione, DESCRIZIONE, cod_pat) VALUES (1,100,48,'Diabete mellito',48); " +
                                  "INSERT INTO EVENTI_FARMACI VALUES (1,1,NULL,1001,'012345678',2,'13','1 cp al giorno'); " +
                                  "INSERT INTO EVENTI_FARMACI VALUES (2,1,NULL,1002,'023456789',1,'','1 cp la sera'); " +
                                  "INSERT INTO EVENTI_FARMACI_NOTE VALUES (2,0,'X|dopo cena','',0)");
            Sql(app, "Data5", "INSERT INTO Esenzioni VALUES (48,'048','048','048')");
            Sql(app, "Ven_Work", "INSERT INTO SPEFAR VALUES (1001,'012345678','LOSARTAN 50MG','C09CA01'); INSERT INTO SPEFAR VALUES (1002,'023456789','SIMVASTATINA 20MG','C10AA01'); " +
                                 "INSERT INTO ATC VALUES ('C09CA01','Losartan'); INSERT INTO ATC VALUES ('C10AA01','Simvastatina'); " +
                                 "INSERT INTO Parti VALUES (6,'PH','PHT'); INSERT INTO Pronfarm VALUES ('012345678',6,''); " +
                                 "INSERT INTO RegioniASL (CodRegASL, CodISTAT, EleAtt, Part_DisDir_1, Part_DPC_1) VALUES ('16','','S','PH','PH')");

            // The exemption code passed in is written as given, with the description taken from
            // EVENTI_ESENZIONI.
            string xml = serializer.RegistraPrescrizionePre(1, 1, 10, 1, "048.250");
            Assert.Contains("<Code>012345678</Code><CodeSystemName>AIC</CodeSystemName><DisplayName>LOSARTAN 50MG</DisplayName></ID><ID><Code>C09CA01</Code><CodeSystemName>ATC</CodeSystemName>", xml);
            Assert.Contains("<Code>C10AA01</Code><CodeSystemName>ATC</CodeSystemName>", xml);
            Assert.Contains("<Confezioni>2</Confezioni><DPC>true</DPC><DistribuzioneDiretta>true</DistribuzioneDiretta>", xml);
            Assert.Contains("<Confezioni>1</Confezioni><DPC>false</DPC><DistribuzioneDiretta>false</DistribuzioneDiretta>", xml);
            // The stored note "X|dopo cena" is reported as only the text after the pipe.
            Assert.Contains("<Note>dopo cena</Note>", xml);
            Assert.Contains("<Code>048.250</Code><CodeSystemName>CATALOGOREGIONALEESENZIONI</CodeSystemName><DisplayName>Diabete mellito</DisplayName>", xml);
            Assert.Contains("<Ruolo>AUTORE</Ruolo><Soggetto i:type=\"Medico\">", xml);
            Assert.Contains("<Ruolo>SOGGETTO</Ruolo><Soggetto i:type=\"Paziente\">", xml);
            // The GUID written into the XML equals the one GetPrescriptionGUID reads back for
            // prescription 1.
            Assert.Contains("<Code>" + serializer.GetPrescriptionGUID(1) + "</Code><CodeSystemName>CODICEINTERNOAPPLICATIVOCC</CodeSystemName>", xml);

            // The last argument is split on '|'; its third part becomes the
            // DESCRIZIONE_CRITERIO_EROGABILITA value.
            string stampa = serializer.StampaPrescrizionePre(1, 1, 10, 1, true, false, false, "", "CRITERIO_EROGAB|A|Primo accesso");
            Assert.Contains("<BiffaturaNonEsente>false</BiffaturaNonEsente><BiffaturaReddito>true</BiffaturaReddito>", stampa);
            // In the print output, DPC is false for the first medicine even though registration
            // reported it true.
            Assert.Contains("<Confezioni>2</Confezioni><DPC>false</DPC>", stampa);
            Assert.Contains("<Chiave>DESCRIZIONE_CRITERIO_EROGABILITA</Chiave><Valore>Primo accesso</Valore>", stampa);
        }

        /// <summary>
        /// RegistraPrescrizione, closing (and counting) the SIST warnings it shows.
        /// </summary>
        string Registra(int id, int avvisi)
        {
            // A Windows Forms timer ticks on the UI thread once a second, while the call is
            // running.
            using (var timer = new Timer { Interval = 1000, Enabled = true })
            {
                int chiusi = 0;
                // OpenForms is copied with ToList first because closing a form changes the
                // collection being enumerated.
                timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) { f.Close(); chiusi++; } };
                string xml = serializer.RegistraPrescrizione(1, 1, 10, id);
                Assert.Equal(avvisi, chiusi);
                return xml;
            }
        }

        [Fact]
        public void SpecialistPrescriptionsThroughTheSistCheck()
        {
            Prescrizione(2, 101, 13, 0, "");
            Prescrizione(3, 102, 13, 0, "");
            // Prescription 2 holds a chest X-ray and a cardiology visit; prescription 3 holds the
            // X-ray and an ECG.
            Sql(medico, "Venere", "INSERT INTO EVENTI_PRESCRIZIONI VALUES (1,2,7,'RX DEL TORACE','87441','',1,'1',''); INSERT INTO EVENTI_PRESCRIZIONI VALUES (2,2,8,'VISITA CARDIOLOGICA','8970','',1,'1',''); " +
                                  "INSERT INTO EVENTI_PRESCRIZIONI VALUES (3,3,7,'RX DEL TORACE','87441','',1,'1',''); INSERT INTO EVENTI_PRESCRIZIONI VALUES (4,3,9,'ELETTROCARDIOGRAMMA','8952','',1,'1','')");
            // Nomenclature 3 belongs to region 16. Services 7 and 8 have regional codes, while the
            // ECG (9) has none and uses nomenclature 1.
            Sql(app, "Data5", "INSERT INTO NOMENCLATORI VALUES (1,'N'); INSERT INTO NOMENCLATORI VALUES (3,'R'); INSERT INTO NOMENCLATORI_REGIONE VALUES (3,16); " +
                              "INSERT INTO Tipo_Branca VALUES (3,'069','Radiologia'); INSERT INTO NOMENCLATORI_TIPO_BRANCA VALUES (3,3,'69'); " +
                              "INSERT INTO Prestazioni VALUES (7,'RX DEL TORACE','RX TORACE','PU8744101',3,3); INSERT INTO Prestazioni VALUES (8,'VISITA CARDIOLOGICA','VISITA','PU897001',3,3); " +
                              "INSERT INTO Prestazioni VALUES (9,'ELETTROCARDIOGRAMMA','ECG',NULL,3,1)");

            // With every service in the regional catalogue, no warning is shown: national and
            // regional codes and branch 69 are reported, and SSN is true.
            string xml = Registra(2, 0);
            foreach (string id in new[] { "87441</Code><CodeSystemName>NOMENCLATORENAZIONALEPRESTAZIONI", "PU8744101</Code><CodeSystemName>CATALOGOREGIONALEPRESTAZIONI",
                                          "8970</Code><CodeSystemName>NOMENCLATORENAZIONALEPRESTAZIONI", "PU897001</Code><CodeSystemName>CATALOGOREGIONALEPRESTAZIONI",
                                          "69</Code><CodeSystemName>CATALOGOREGIONALEBRANCHE" })
                Assert.Contains("<Code>" + id + "</CodeSystemName>", xml);
            Assert.Contains("<SSN>true</SSN>", xml);

            // The ECG has no regional code, which gives one warning and SSN false. Its national
            // code '8952' is written as 89.52.
            xml = Registra(3, 1);
            Assert.Contains("<Code>89.52</Code><CodeSystemName>NOMENCLATORENAZIONALEPRESTAZIONI</CodeSystemName>", xml);
            Assert.Contains("<SSN>false</SSN>", xml);
        }

        [Fact]
        public void AdmissionNoteAndNoPrescription()
        {
            // Type 17, with an EVENTI_LIBERA row, turns the event's note into the request text.
            Prescrizione(4, 103, 17, 0, "Ricovero per accertamenti");
            Sql(medico, "Venere", "INSERT INTO EVENTI_LIBERA VALUES (4)");

            Assert.Contains("<TestoRichiesta>Ricovero per accertamenti</TestoRichiesta>", serializer.ModificaPrescrizionePre(1, 1, 10, 4, false, false, false, ""));
            // An unknown prescription id gives an empty string.
            Assert.Equal("", serializer.EliminaPrescrizionePost(1, 1, 10, 99));
        }

        [Fact]
        public void FailedGuidWriteGivesNoGuid()
        {
            Prescrizione(5, 104, 1, 0, "");
            // The trigger aborts every update of EVENTI_RICETTA, so writing the GUID fails and the
            // out value stays null.
            Sql(medico, "Venere", "CREATE TRIGGER bloccata BEFORE UPDATE ON EVENTI_RICETTA BEGIN SELECT RAISE(ABORT, 'bloccata'); END");
            Guid? guid;
            serializer.WritePrescriptionGUID(5, out guid);
            Assert.Null(guid);
        }

        [Fact]
        public void ExemptionBlocksFromEsenzMap()
        {
            // CodeBase is a URI; its local path gives the folder the serializer assembly was
            // loaded from.
            string ini = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Serializer).Assembly.CodeBase).LocalPath), "EsenzMap.ini");
            // Section [048] lists ATC prefixes and service codes separated by '#'.
            File.WriteAllText(ini, "[048]\r\nFarmaci=C09#C10\r\nPrestazioni=89.7#87.44.1#PU897001\r\n");
            try
            {
                // False means not blocked: C09AA02 falls under the listed prefix C09, while the
                // unlisted N02BE01 is blocked.
                Assert.False(serializer.VerificaBloccoFarmaco("048", "C09AA02"));
                Assert.True(serializer.VerificaBloccoFarmaco("048.250", "N02BE01"));
                // The undotted "87441" matches the listed "87.44.1"; "89521" is not listed and is
                // blocked.
                Assert.False(serializer.VerificaBloccoSpecialistica("048", "87441"));
                Assert.True(serializer.VerificaBloccoSpecialistica("048", "89521"));
                Assert.False(serializer.VerificaBloccoSpecialisticaCatalogoRegionale("048", "PU897001"));
                // The regional-catalogue check blocks "897" even though 89.7 is listed, while the
                // listed PU897001 passes.
                Assert.True(serializer.VerificaBloccoSpecialisticaCatalogoRegionale("048", "897"));
            }
            finally
            {
                // The file is removed even when an assertion fails, so no other test reads it.
                File.Delete(ini);
            }
            // With no EsenzMap.ini present, nothing is blocked.
            Assert.False(serializer.VerificaBloccoFarmaco("048", "N02BE01"));
        }
    }
}
