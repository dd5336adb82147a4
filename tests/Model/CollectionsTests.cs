/*
 * Checks that prescriptions, reports, a standalone outcome list and a document queue item come
 * back from their XML with their concrete subclasses and values intact. The first two tests
 * round-trip through ToXmlString and CreateFromXml. The third writes and reads with
 * DataContractSerializer through a memory stream.
 */
using System.IO;
using System.Runtime.Serialization;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using valvivex.Integra.Model.AttiClinici.Referti;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Liste;
using Xunit;

namespace Backend.Tests.Model
{
    public class CollectionsTests
    {
        [Fact]
        public void PrescriptionAndReportItemsSurviveTheirXml()
        {
            var prescrizione = new Prescrizione();
            prescrizione.ListaItemPrescrizione.Add(new ItemPrescrizioneFarmaceutica { Confezioni = 2, Posologia = "1 cp" });
            var letta = Identifiable.CreateFromXml<Prescrizione>(prescrizione.ToXmlString());
            // IsType on the single item read back checks that the pharmaceutical subclass is
            // restored, not only a base item.
            var item = Assert.IsType<ItemPrescrizioneFarmaceutica>(Assert.Single(letta.ListaItemPrescrizione));
            Assert.Equal(2, item.Confezioni);
            Assert.Equal("1 cp", item.Posologia);

            var referto = new Referto();
            var voce = new ItemReferto();
            voce.Esiti.Add(new EsitoLibero { TestoEsito = "negativo" });
            referto.ListaItemReferto.Add(voce);
            var letto = Identifiable.CreateFromXml<Referto>(referto.ToXmlString());
            // The nested Single calls require exactly one report item holding exactly one outcome.
            var esito = Assert.IsType<EsitoLibero>(Assert.Single(Assert.Single(letto.ListaItemReferto).Esiti));
            Assert.Equal("negativo", esito.TestoEsito);
        }

        [Fact]
        public void ATypedListReadsBackItsOwnXml()
        {
            var esiti = new EsitiCollection { new EsitoLibero { TestoEsito = "negativo" } };
            // Here the collection type's own static CreateFromXml reads the XML, not
            // Identifiable's.
            var letti = EsitiCollection.CreateFromXml(esiti.ToXmlString());
            Assert.Equal("negativo", Assert.IsType<EsitoLibero>(Assert.Single(letti)).TestoEsito);
        }

        [Fact]
        public void AQueueItemKeepsItsDocumentType()
        {
            var serializer = new DataContractSerializer(typeof(ItemCodaDocumenti));
            var xml = new MemoryStream();
            // Both the document and its Type value must survive the round trip.
            serializer.WriteObject(xml, new ItemCodaDocumenti { Documento = new Prescrizione(), DocumentType = typeof(Prescrizione) });
            // Writing leaves the stream at its end, so ReadObject would find nothing to read
            // without this rewind.
            xml.Position = 0;
            var letto = (ItemCodaDocumenti)serializer.ReadObject(xml);
            Assert.IsType<Prescrizione>(letto.Documento);
            Assert.Equal(typeof(Prescrizione), letto.DocumentType);
        }
    }
}
