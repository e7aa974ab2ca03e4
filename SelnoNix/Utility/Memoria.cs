/*
 * Keeps the locally stored lists of events, venues and conversations up to date one object at a
 * time, reads a venue's events from that store or from Firebase, and clears stored data when
 * another account logs in. Storage goes through Funzioni's presence check, load and save under
 * fixed keys. Each update loads the whole list, replaces the equal element or appends, and saves
 * the whole list back.
 */
using System;
using System.Collections.Generic;

using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using System.Threading.Tasks;

namespace SelnoNix.Utility
{
    public static class Memoria
    {
        /// <summary>
        /// The branch is picked by the runtime type's simple name, so only exact OggettoEvento,
        /// OggettoLocale or OggettoConversazione instances are stored and any other input is
        /// ignored. A null input throws on GetType.
        /// </summary>
        public static void aggiornaOggettoMemoria(object input)
        {
            if (input.GetType().Name.Equals("OggettoEvento"))
            {
                OggettoEvento evento = (OggettoEvento)input;
                if (Funzioni.isInMemoria(Funzioni.EVENTI_PROPRIETARIO))
                {
                    var eventi = Funzioni.caricaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO) as List<OggettoEvento>;
                    // False means the list was not empty and held no equal event, so the event is
                    // appended here. On an empty list, sostituisciEvento has already added it.
                    if (sostituisciEvento(eventi, evento) == false)
                    {
                        eventi.Add(evento);
                    }
                    Funzioni.salvaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO, eventi);
                }
                else
                {
                    // With nothing stored yet, the key is created holding just this event.
                    List<OggettoEvento> nuova = new List<OggettoEvento>();
                    nuova.Add(evento);
                    Funzioni.salvaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO, nuova);
                }
            }

            if (input.GetType().Name.Equals("OggettoLocale"))
            {
                OggettoLocale locale = (OggettoLocale)input;
                if (Funzioni.isInMemoria(Funzioni.LOCALI_PROPRIETARIO))
                {
                    var locali = Funzioni.caricaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO) as List<OggettoLocale>;
                    if (sostituisciLocale(locali, locale) == false)
                    {
                        locali.Add(locale);
                    }
                    Funzioni.salvaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO, locali);
                }
                else
                {
                    List<OggettoLocale> nuova = new List<OggettoLocale>();
                    nuova.Add(locale);
                    Funzioni.salvaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO, nuova);
                }

            }   
			
			if(input.GetType().Name.Equals("OggettoConversazione"))
			{
				OggettoConversazione conv = (OggettoConversazione)input;
				// Conversations are written into each of the two message lists that already exist.
				// Unlike events and venues, a missing list is not created here.
				if (Funzioni.isInMemoria(Funzioni.MESSAGGI_PROPRIETARIO))
                {
                    var conversazioni = Funzioni.caricaOggettoMemoria(Funzioni.MESSAGGI_PROPRIETARIO) as List<OggettoConversazione>;
                    if (sostituisciConversazione(conversazioni, conv) == false)
                    {
                        conversazioni.Add(conv);
                    }
                    Funzioni.salvaOggettoMemoria(Funzioni.MESSAGGI_PROPRIETARIO, conversazioni);
                }
                 if (Funzioni.isInMemoria(Funzioni.MESSAGGI_COLLABORATORE))
                {
                    var conversazioni = Funzioni.caricaOggettoMemoria(Funzioni.MESSAGGI_COLLABORATORE) as List<OggettoConversazione>;
                    if (sostituisciConversazione(conversazioni, conv) == false)
                    {
                        conversazioni.Add(conv);
                    }
                    Funzioni.salvaOggettoMemoria(Funzioni.MESSAGGI_COLLABORATORE, conversazioni);
                }
			}
        }

		/// <summary>
		/// Replaces the element equal to conversazione by Equals and returns true. On an empty list
		/// it appends instead and also returns true; it returns false only when a non-empty list
		/// has no equal element. The index is recorded in the loop and written after it, because
		/// setting a List&lt;T&gt; element during enumeration makes the enumerator throw. With
		/// several equal elements only one slot is replaced.
		/// </summary>
		private static bool sostituisciConversazione(List<OggettoConversazione> conversazioni, OggettoConversazione conversazione)
        {
            bool ritorno = false;
            int indice = -1;
            if (conversazioni.Count == 0)
            {
                conversazioni.Add(conversazione);
                ritorno = true;
            }
            else
            {
                foreach (OggettoConversazione i in conversazioni)
                {
                    if (i.Equals(conversazione))
                    {
                        indice = conversazioni.IndexOf(i);
                        ritorno = true;
                    }
                }
            }
            if (indice != -1)
            {
                conversazioni[indice] = conversazione;
            }
            return ritorno;
        }
		
        /// <summary>
        /// Returns the result of removing the event from the loaded list, which depends on
        /// OggettoEvento's Equals. With no stored events it returns true.
        /// </summary>
        public static bool eliminaEventoMemoria(OggettoEvento input)
        {
            bool ritorno = false;
            if (Funzioni.isInMemoria(Funzioni.EVENTI_PROPRIETARIO))
            {
                ritorno = (Funzioni.caricaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO) as List<OggettoEvento>).Remove(input);
            }
            else
            {
                ritorno = true;
            }
            return ritorno;
        }

        /// <summary>
        /// Same rules as sostituisciConversazione, applied to events compared by Equals.
        /// </summary>
        private static bool sostituisciEvento(List<OggettoEvento> eventi, OggettoEvento evento)
        {
            bool ritorno = false;
            int indice = -1;
            if (eventi.Count == 0)
            {
                eventi.Add(evento);
                ritorno = true;
            }
            else
            {
                foreach (OggettoEvento i in eventi)
                {
                    if (i.Equals(evento))
                    {
                        indice = eventi.IndexOf(i);
                        ritorno = true;
                    }
                }
            }
            if (indice != -1)
            {
                eventi[indice] = evento;
            }
            return ritorno;
        }

        /// <summary>
        /// Same rules as sostituisciConversazione, applied to venues compared by Equals.
        /// </summary>
        private static bool sostituisciLocale(List<OggettoLocale> locali, OggettoLocale locale)
        {
            bool ritorno = false;
            int indice = -1;
            if (locali.Count == 0)
            {
                locali.Add(locale);
                ritorno = true;
            }
            else
            {
                foreach (OggettoLocale i in locali)
                {
                    if (i.Equals(locale))
                    {
                        indice = locali.IndexOf(i);
                        ritorno = true;
                    }
                }
            }
            if (indice != -1)
            {
                locali[indice] = locale;
            }
            return ritorno;
        }

        /// <summary>
        /// When events are stored, only those whose Locale equals the venue's IDlocale are
        /// returned, with no Firebase call even if none match. Firebase is asked only when nothing
        /// is stored.
        /// </summary>
        public static async Task<List<OggettoEvento>> ottieniEventiDaLocale(OggettoLocale input)
        {
            List<OggettoEvento> eventi = new List<OggettoEvento>();
            if (Funzioni.isInMemoria(Funzioni.EVENTI_PROPRIETARIO))
            {
                foreach (OggettoEvento i in Funzioni.caricaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO) as List<OggettoEvento>)
                {
                    if (i.Locale.Equals(input.IDlocale))
                    {
                        eventi.Add(i);
                    }
                }
            }
            else
            {
                eventi = await FunzioniFirebase.eventidaLocale(input.IDlocale);
            }
            return eventi;
        }

        public static void isLoginNewAccount(string email, string password)
        {
            // Memory is cleared only when stored credentials exist, their first entry is non-empty
            // and it differs from the given email. A first login or the same email keeps the
            // stored data.
            string[] credenziali = Funzioni.CaricaCredenziali();
            if (!(credenziali == null || credenziali[0] == null || credenziali[0].Equals("")))
            {
                if (!credenziali[0].Equals(email))
                {
                    Funzioni.pulisciMemoria();
                }
            }
        }
    }
}
