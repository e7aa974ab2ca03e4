/*
 * Picks a chat bubble layout for each message. Messages whose Mittente equals the current user's
 * ID get the outgoing MessaggioUscente template, and all others get the incoming MessaggioEntrante
 * one. The current user is an owner or a collaborator, depending on which constructor ran.
 * isProprietario records which, and only the matching user field is set. Both templates are built
 * once per selector and reused for every item.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelnoNix.Oggetti;

namespace SelnoNix.Messaggistica.Celle
{
    public class DataTemplateSelectorMessaggio : DataTemplateSelector
    {
        DataTemplate TemplateEntrante;
        DataTemplate TemplateUscente;
        bool isProprietario;
        OggettoProprietario ProprietarioCorrente;
        OggettoCollaboratore CollaboratoreCorrente;


        public DataTemplateSelectorMessaggio(OggettoProprietario proprietario)
        {
            TemplateEntrante = new DataTemplate(typeof(MessaggioEntrante));
            TemplateUscente = new DataTemplate(typeof(MessaggioUscente));

            ProprietarioCorrente = proprietario;
            isProprietario = true;
        }

        public DataTemplateSelectorMessaggio(OggettoCollaboratore collaboratore)
        {
            TemplateEntrante = new DataTemplate(typeof(MessaggioEntrante));
            TemplateUscente = new DataTemplate(typeof(MessaggioUscente));

            CollaboratoreCorrente = collaboratore;
            isProprietario = false;
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var messaggio = item as OggettoMessaggio;
            // Items that are not OggettoMessaggio get no template.
            if (messaggio == null)
            {
                return null;
            }

            if(isProprietario)
            {
                // Equals is called on Mittente, so each message reaching here needs a sender set.
                if (messaggio.Mittente.Equals(ProprietarioCorrente.ID))
                    return TemplateUscente;
                else
                    return TemplateEntrante;
            }
            else
            {
                if (messaggio.Mittente.Equals(CollaboratoreCorrente.ID))
                    return TemplateUscente;
                else
                    return TemplateEntrante;
            }

        }
    }
}
