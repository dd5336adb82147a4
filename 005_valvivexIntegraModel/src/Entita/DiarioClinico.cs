/*
 * Holds one diary record for a patient code as plain properties over private fields, with no
 * validation and no data-contract attributes; unset members keep CLR defaults (null strings, 0,
 * false, DateTime.MinValue). It shares most member names with DiagnosticaStrumentale but has no
 * stream, execution date or laboratory code, and adds AttesaEsito and CodiceRegistrazione; like
 * that class, it is not an Identifiable.
 */
using System;

namespace valvivex.Integra.Model.Entita
{
    public class DiarioClinico
    {
        #region Variabili
        private string _CodicePaziente;
        private DateTime _DataRegistrazione;
        private string _TipoRegistrazione;
        private string _MotivoRegistrazione;
        private bool _Importante;
        private bool _Evidenzia;
        private bool _Riservato;
        /// <summary>
        /// AttesaEsito is an independent flag; this class has no Esito member, so nothing here ties
        /// it to an outcome value.
        /// </summary>
        private bool _AttesaEsito;
        private int _CodiceRegistrazione;
        private string _CodiceSezioneClinica;
        private int _RecIdUtente;
        /// <summary>
        /// CodiceRegistrazioneOle and FileRegistrazioneOle are set separately; 0 and null are their
        /// unset values and neither requires the other.
        /// </summary>
        private int _CodiceRegistrazioneOle;
        private string _FileRegistrazioneOle;
        private int _Rec_id;
        /// <summary>
        /// idRowGuid is a plain string with no format check, null until assigned.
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

        public string FileRegistrazioneOle
        {
            get { return _FileRegistrazioneOle; }
            set { _FileRegistrazioneOle = value; }
        }


        public int CodiceRegistrazioneOle
        {
            get { return _CodiceRegistrazioneOle; }
            set { _CodiceRegistrazioneOle = value; }
        }

        public int RecIdUtente
        {
            get { return _RecIdUtente; }
            set { _RecIdUtente = value; }
        }

        public string CodiceSezioneClinica
        {
            get { return _CodiceSezioneClinica; }
            set { _CodiceSezioneClinica = value; }
        }

        public int CodiceRegistrazione
        {
            get { return _CodiceRegistrazione; }
            set { _CodiceRegistrazione = value; }
        }

        public bool AttesaEsito
        {
            get { return _AttesaEsito; }
            set { _AttesaEsito = value; }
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
