/*
 * Report record holding reporter, reason, description, timestamp and email; it is internal to the
 * assembly and carries no JSON attributes.
 */
using System;

namespace SelnoNix.Oggetti
{
    class OggettoSegnalazione
    {
        public String Segnalante { get; set; }
        public String Motivo { get; set; }
        public String Descrizione { get; set; }
        public long Data { get; set; }
        public String Email { get; set; }
        public OggettoSegnalazione()
        {

        }
    }
}
