/*
 * Checks prescriptions against exemption rules and a regional catalog. The two VerificaBlocco
 * methods read EsenzMap.ini from the executing assembly's folder, whose sections are exemption
 * codes and whose Farmaci and Prestazioni keys hold '#'-separated lists. A true result means the
 * item is not among those listed for the exemption. VerificaPrescrizioneSIST changes a
 * Prescrizione in place, clearing SSN when items lack regional catalog codes and warning the user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using valvivex.Integra.Model.Entita;
using LansaRen.DALVenere;

namespace LansaRen.Helpers
{
    internal static class BloccoPrescrittivo
    {
        /// <summary>
        /// False when the file is missing, the code is empty or the key is missing or empty.
        /// Otherwise each entry is an ATC prefix: with Farmaci=A10#C09, C09AA05 matches C09 and
        /// gives false, while N02BE01 matches nothing and gives true. An empty entry, as from a
        /// trailing '#', matches any ATC.
        /// </summary>
        internal static bool VerificaBloccoFarmaco(string codiceEsenzione, string ATC)
        {
            bool bRet = false;
            string path = System.IO.Path.Combine(GetCurrentExecutingDirectory(), @"EsenzMap.ini");
            if (File.Exists(path) && !String.IsNullOrEmpty(codiceEsenzione))
            {
                string value = Utils.IniFile.IniReadValue(codiceEsenzione, @"Farmaci", path);
                if (String.IsNullOrEmpty(value)) return false;
                string str = (String)value;
                List<String> esenz = new List<String>(str.Split('#'));
                foreach (String val in esenz)
                {
                    bRet = ATC.StartsWith(val);
                    if (bRet) return false;
                }
                return true;
            }
            return bRet;
        }

        /// <summary>
        /// Same file and same false cases as VerificaBloccoFarmaco, but Prestazioni entries must
        /// match exactly: with Prestazioni=89.7#87.03, code 89.7 gives false and 89.7A gives true.
        /// </summary>
        internal static bool VerificaBloccoSpecialistica(string codiceEsenzione, string codiceNomenclatore)
        {
            string path = System.IO.Path.Combine(GetCurrentExecutingDirectory(), @"EsenzMap.ini");
            if (File.Exists(path) && !String.IsNullOrEmpty(codiceEsenzione))
            {
                string value = Utils.IniFile.IniReadValue(codiceEsenzione, @"Prestazioni", path);
                if (String.IsNullOrEmpty(value)) return false;

                string str = (String)value;
                List<String> esenz = new List<String>(str.Split('#'));
                return !esenz.Contains(codiceNomenclatore);
            }
            return false;
        }

        /// <summary>
        /// Gets the current executing directory.
        /// </summary>
        /// <returns></returns>
        internal static string GetCurrentExecutingDirectory()
        {
            // CodeBase is a file URI, and LocalPath turns it into a file path, so this is the
            // folder of the assembly file, not the process working directory.
            string curExePath = (new System.Uri(Assembly.GetExecutingAssembly().CodeBase)).LocalPath;
            return Path.GetDirectoryName(curExePath);
        }

        /// <summary>
        /// Gestisce in modo opportuno il regolamento del SIST<br/>
        /// Se la prescrizione non è conforme al catalogo regionale imposta SSN a false
        /// </summary>
        internal static void VerificaPrescrizioneSIST(Prescrizione prescription)
        {
            try
            {
                // With no author nothing is checked and no message is shown, even if SSN is
                // already false.
                var prescrittore = prescription.Partecipanti.GetParticipantbyRule(valvivex.Integra.Model.AttiClinici.Partecipanti.RuoloPartecipazione.AUTORE);
                if (prescrittore == null)
                    return;

                // The author must be a Medico; any other subject type throws InvalidCastException,
                // which the outer catch logs, skipping the message.
                string codASL = ((valvivex.Integra.Model.Soggetti.Medico)prescrittore.Soggetto).CodiceASL;
                int codReg = DataAdapter.ConvertCodiceRegione(codASL);

                // Only specialist prescriptions with region code 16 are checked. The checks only
                // ever set SSN to false, so one failing item is enough, and in every other case
                // the SSN value already set alone decides whether the message appears.
                if (prescription.Tipo == valvivex.Integra.Model.AttiClinici.TipoDocumento.PRESCRIZIONESPECIALISTICA && codReg == 16)
                {
                    foreach (ItemPrescrizioneSpecialistica item in prescription.ListaItemPrescrizione)
                    {
                        // Only the first branch is checked; an item with no branches fails the
                        // branch check below.
                        var branca = item.Prestazione.Branche.Count > 0 ? item.Prestazione.Branche[0] : null;
                        var nomenclatoreId = CodificheCC.GetIdNomenclatore(codReg);

                        //Nomenclatore non supportato (codice regionale 0)
                        if (nomenclatoreId == 0) prescription.SSN = false;

                        //Controllo sul catologo prestazioni
                        if (item.Prestazione.IDs == null)
                            prescription.SSN = false;
                        else
                        {
                            // An item fails when it has no IDs, no regional catalog ID, or one
                            // whose Code is the empty string.
                            if (item.Prestazione.IDs.GetIDbyCodeSystem(CodeSystemName.CATALOGOREGIONALEPRESTAZIONI) == null)
                                prescription.SSN = false;
                            else
                            {
                                if (item.Prestazione.IDs.GetIDbyCodeSystem(CodeSystemName.CATALOGOREGIONALEPRESTAZIONI).Code == String.Empty)
                                    prescription.SSN = false;
                            }
                        }
                        //Controllo sul catologo branche
                        if (branca == null)
                            prescription.SSN = false;
                        else
                        {
                            if (branca.IDs == null)
                                prescription.SSN = false;
                            else
                            {
                                if (branca.IDs.GetIDbyCodeSystem(CodeSystemName.CATALOGOREGIONALEBRANCHE) == null)
                                    prescription.SSN = false;
                                else if (branca.IDs.GetIDbyCodeSystem(CodeSystemName.CATALOGOREGIONALEBRANCHE).Code == String.Empty)
                                    prescription.SSN = false;
                            }
                        }
                    }
                }

                if (!prescription.SSN)
                {
                    string message = "Uno o più elementi prescritti non rientrano tra quelli previsti dal catalogo regionale \r\npubblicato in www.sist.puglia.it, utile all'integrazione con i servizi esposti dal SIST. \r\nLa prescrizione, quindi, non sarà inviata al sistema regionale.";
                    System.Windows.Forms.MessageBox.Show(message, "SIST", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller continues with whatever SSN
                // value was reached.
                Utils.ErrorLogger(ex);
            }
        }
    }
}
