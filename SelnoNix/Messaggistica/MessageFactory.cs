/*
 * Turns a conversation's message list into Xamarin.Forms views, one view per message, in the
 * conversation's order. A message whose Mittente equals the given participant's ID becomes an
 * outgoing MessaggioUscente cell, and any other message becomes an incoming MessaggioEntrante
 * cell. The two GeneraMessaggi overloads differ only in whether that participant is an owner or a
 * collaborator.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SelnoNix.Oggetti;
using SelnoNix.Messaggistica.Celle;

namespace SelnoNix.Messaggistica
{
    public class MessageFactory
    {
        public static List<ContentView> GeneraMessaggi(OggettoConversazione messaggi,OggettoProprietario proprietario)
        {
            var listaMessaggi = messaggi.conversazione;
            List<ContentView> messages = new List<ContentView>();
            foreach(OggettoMessaggio msg in listaMessaggi)
            {
                // Equals is called on Mittente itself, so a message with a null Mittente throws
                // instead of being shown as incoming.
                if(msg.Mittente.Equals(proprietario.ID))
                {
                    ContentView cv = GeneraMessaggioUscente(msg);
                    messages.Add(cv);
                }
                else
                {
                    ContentView cv = GeneraMessaggioEntrante(msg);
                    messages.Add(cv);
                }
            }
            // An empty conversation yields an empty list rather than null.
            return messages;
        }
        public static List<ContentView> GeneraMessaggi(OggettoConversazione messaggi, OggettoCollaboratore collaboratore)
        {
            var listaMessaggi = messaggi.conversazione;
            List<ContentView> messages = new List<ContentView>();
            foreach (OggettoMessaggio msg in listaMessaggi)
            {
                // Same rule as the owner overload, comparing against the collaborator's ID.
                if (msg.Mittente.Equals(collaboratore.ID))
                {
                    ContentView cv = GeneraMessaggioUscente(msg);
                    messages.Add(cv);
                }
                else
                {
                    ContentView cv = GeneraMessaggioEntrante(msg);
                    messages.Add(cv);
                }
            }
            return messages;
        }
        public static ContentView GeneraMessaggioEntrante(OggettoMessaggio msg)
        {
            return new MessaggioEntrante(msg);
        }
        public static ContentView GeneraMessaggioUscente(OggettoMessaggio msg)
        {
            return new MessaggioUscente(msg);
        }
    }
}
