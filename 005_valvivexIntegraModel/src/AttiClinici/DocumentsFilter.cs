/*
 * Carries the search criteria and sort order for querying clinical documents: patient and author
 * identifiers, a creation-date range, document types, registry states and free key/value metadata
 * constraints. The constructors fill the criteria with empty strings, null dates or lists, and the
 * parameterless one passes 0 as Top. A caller then sets only the criteria it needs.
 */
using System;
using System.Collections.Generic;
using valvivex.Integra.Model.Liste;

namespace valvivex.Integra.Model.AttiClinici
{
    public class DocumentsFilter
    {
        public enum ConstraintType
        {
            LESS, LESSEQUAL, EQUAL, GREATEQUAL, GREAT, LIKE, RIGHTLIKE, LEFTLIKE, 
        }

        /// <summary>
        /// Holds one metadata constraint. A new instance compares an empty Key and Value with EQUAL
        /// as a String until the caller overrides them.
        /// </summary>
        public class MetadataValue
        {
            public MetadataValue()
            {
                Value = "";
                Key = "";
                Constraint = ConstraintType.EQUAL;
                Type = typeof(String);
            }

            public string Key { get; set; }
            public string Value { get; set; }
            public ConstraintType Constraint { get; set; }
            public Type Type { get; set; }
        }

        public enum SortField
        {
            IdDocumento,
            DataCreazione,
            CodiceFiscaleAutore,
            CodiceFiscalePaziente,
            Tipo,
            NomePaziente,
            CognomePaziente,
            ContentRepositoryURN,
            StatoSAC,
            StatoFSE,
            documentType,
            BarcodeNre
        };

        public enum SortType
        {
            ASC,
            DESC
        };

        public DocumentsFilter()
            : this(0)
        {
        }

        /// <summary>
        /// Tipo starts as a one-element list holding the name of TipoDocumento.NONSPECIFICATO, not
        /// as an empty list. Results default to DataCreazione descending. CognomeNomePaziente and
        /// DbName are left null.
        /// </summary>
        public DocumentsFilter(int top)
        {
            this.Top = top;
            IdDocumento = String.Empty;
            NomePaziente = String.Empty;
            CognomePaziente = String.Empty;
            BarcodeNre = String.Empty;
            DataCreazioneFrom = null;
            DataCreazioneTo = null;
            Tipo = new List<string>() { TipoDocumento.NONSPECIFICATO.ToString() };
            CodiceFiscaleAutore = String.Empty;
            CodiceFiscalePaziente = String.Empty;
            CodiceFiscaleDataEnterer = String.Empty;
            StatoSAC = new List<Model.AttiClinici.DocumentRegistry.StatoDocSAC>();
            StatoFSE = new List<Model.AttiClinici.DocumentRegistry.StatoDocFSE>();
            Ordinamento = SortField.DataCreazione;
            TipoOrdinamento = SortType.DESC;
        }

        public int Top { get; set; }

        public string IdDocumento { get; set; }
        
        public string NomePaziente { get; set; }
        
        public string CognomePaziente { get; set; }

        public string CognomeNomePaziente { get; set; }

        public string BarcodeNre { get; set; }

        public List<string> Tipo { get; set; }

        public DateTime? DataCreazioneFrom { get; set; }

        public DateTime? DataCreazioneTo { get; set; }

        public List<DocumentRegistry.StatoDocSAC> StatoSAC { get; set; }

        public List<DocumentRegistry.StatoDocFSE> StatoFSE { get; set; }

        public string CodiceFiscaleAutore { get; set; }

        public string CodiceFiscalePaziente { get; set; }

        public string CodiceFiscaleDataEnterer { get; set; }

        public string DbName { get; set; }

        private IList<MetadataValue> _metadata;
        public virtual IList<MetadataValue> Metadata
        {
            // The list is created on first read, so Metadata never returns null, even after
            // ClearMetadata.
            get { return _metadata ?? (_metadata = new List<MetadataValue>()); }
        }

        /// <summary>
        /// Appends without checking for duplicates, so the same key can carry several constraints.
        /// </summary>
        public void SetMetadata(MetadataValue value)
        {
            Metadata.Add(value);
        }

        /// <summary>
        /// Drops the list rather than emptying it. A reference taken earlier from Metadata keeps
        /// its old entries, while the next read gets a new empty list.
        /// </summary>
        public void ClearMetadata()
        {
            _metadata = null;
        }

        public SortField Ordinamento { get; set; }

        public SortType TipoOrdinamento { get; set; }
    }
}
