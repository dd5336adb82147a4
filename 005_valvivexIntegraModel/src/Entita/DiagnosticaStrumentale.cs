/*
 * Holds one record tied to a patient code as plain get/set properties over private fields, with no
 * validation, no logic linking members and no data-contract attributes. Unset members keep CLR
 * defaults: null strings and stream, 0 ints, false flags and DateTime.MinValue dates. It does not
 * derive from Identifiable, so it has no IDs collection; Rec_id and idRowGuid are its only
 * identifier-like members.
 */
using System;
using System.IO;

namespace valvivex.Integra.Model.Entita
{
    public class DiagnosticaStrumentale
    {
        #region Variabili
        private string _CodicePaziente;
        /// <summary>
        /// DataRegistrazione and DataEffettuazione are set independently; no order between the two
        /// dates is enforced.
        /// </summary>
        private DateTime _DataRegistrazione;
        private string _TipoRegistrazione;
        private string _MotivoRegistrazione;
        private bool _Importante;
        private bool _Evidenzia;
        private bool _Riservato;
        private int _RecIdUtente;
        private bool _SezioneLibera;
        /// <summary>
        /// CodiceSezioneClinicia differs by one letter from DiarioClinico.CodiceSezioneClinica, so
        /// code that maps the two classes by property name treats them as different members.
        /// </summary>
        private string _CodiceSezioneClinicia;
        private string _CodiceSezione;
        private DateTime _DataEffettuazione;
        private string _CodiceAnagraficaLaboratorio;
        /// <summary>
        /// Holds a Stream reference, not bytes; the class never opens, rewinds or disposes it, so
        /// whoever sets it keeps ownership and must keep it open while the record is read.
        /// </summary>
        private Stream _Referto;
        private int _CodiceRegistrazioneOle;
        private int _Riferimento;
        private string _FileRegistrazioneOle;
        private bool _Esito;
        private int _Rec_id;
        /// <summary>
        /// idRowGuid is kept as a string; nothing here checks that it parses as a Guid, and it
        /// stays null until set.
        /// </summary>
        private string _idRowGuid;
        #endregion

        #region Proprietà
        public string idRowGuid
        {
            get { return _idRowGuid; }
            set { _idRowGuid = value; }
        }

        public int Rec_id
        {
            get { return _Rec_id; }
            set { _Rec_id = value; }
        }
        public DateTime DataEffettuazione
        {
            get { return _DataEffettuazione; }
            set { _DataEffettuazione = value; }
        }
        public bool Esito
        {
            get { return _Esito; }
            set { _Esito = value; }
        }
        public string FileRegistrazioneOle
        {
            get { return _FileRegistrazioneOle; }
            set { _FileRegistrazioneOle = value; }
        }
        public int Riferimento
        {
            get { return _Riferimento; }
            set { _Riferimento = value; }
        }
        public int CodiceRegistrazioneOle
        {
            get { return _CodiceRegistrazioneOle; }
            set { _CodiceRegistrazioneOle = value; }
        }
        public Stream Referto
        {
            get { return _Referto; }
            set { _Referto = value; }
        }
        public string CodiceAnagraficaLaboratorio
        {
            get { return _CodiceAnagraficaLaboratorio; }
            set { _CodiceAnagraficaLaboratorio = value; }
        }
        public string CodiceSezione
        {
            get { return _CodiceSezione; }
            set { _CodiceSezione = value; }
        }
        public string CodiceSezioneClinicia
        {
            get { return _CodiceSezioneClinicia; }
            set { _CodiceSezioneClinicia = value; }
        }

        public bool SezioneLibera
        {
            get { return _SezioneLibera; }
            set { _SezioneLibera = value; }
        }

        public int RecIdUtente
        {
            get { return _RecIdUtente; }
            set { _RecIdUtente = value; }
        }

        public bool Riservato
        {
            get { return _Riservato; }
            set { _Riservato = value; }
        }

        public bool Evidenzia
        {
            get { return _Evidenzia; }
            set { _Evidenzia = value; }
        }
        public bool Importante
        {
            get { return _Importante; }
            set { _Importante = value; }
        }
        public string MotivoRegistrazione
        {
            get { return _MotivoRegistrazione; }
            set { _MotivoRegistrazione = value; }
        }
        public string TipoRegistrazione
        {
            get { return _TipoRegistrazione; }
            set { _TipoRegistrazione = value; }
        }
        public DateTime DataRegistrazione
        {
            get { return _DataRegistrazione; }
            set { _DataRegistrazione = value; }
        }
        public string CodicePaziente
        {
            get { return _CodicePaziente; }
            set { _CodicePaziente = value; }
        }
        #endregion
    }
}
