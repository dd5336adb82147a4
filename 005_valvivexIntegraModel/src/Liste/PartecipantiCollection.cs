/*
 * An IntegraList of Partecipante whose lookup returns the first participant with the given
 * RuoloPartecipazione, or the default value when none matches.
 */
using System.Linq;
using valvivex.Integra.Model.AttiClinici.Partecipanti;

namespace valvivex.Integra.Model.Liste
{
    public class PartecipantiCollection : IntegraList<Partecipante>
    {
        public Partecipante GetParticipantbyRule(RuoloPartecipazione rule)
        {
            if (this == null)
                return null;

            return this.FirstOrDefault(p => p.Ruolo == rule);
        }
    }
}
