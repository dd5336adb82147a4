/*
 * Empty class that has no members, no base type and no contract attributes.
 */
using valvivex.Integra.Model.Entita;
using System.Runtime.Serialization.Json;
using valvivex.Integra.Model.AttiClinici.Prescrizione;

namespace LansaRen.Models
{
    class CertificatiVari
    {
    }
}
