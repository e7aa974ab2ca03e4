/*
 * Province record whose display text, equality and hash all come from nome alone, so two provinces
 * with the same name but different ids count as one. The constructor sets empty strings and zeros,
 * and id_provincia stays null.
 */
using System;

namespace SelnoNix.Oggetti
{
    public class OggettoProvincia
    {
        public String id { get; set; }
        public String nome { get; set; }
        public Double latitudine { get; set; }
        public Double longitudine { get; set; }
        public int id_regione { get; set; }
        public String id_provincia { get; set; }

        public OggettoProvincia()
        {
            id = "";
            nome = "";
            latitudine = 0;
            longitudine = 0;
            id_regione = 0;
        }

        public override string ToString()
        {
            return nome;
        }

        /// <summary>
        /// A null argument returns false; one of another type throws at the cast.
        /// </summary>
        public override bool Equals(object obj)
        {
            OggettoProvincia oggetto = (OggettoProvincia)obj;

            return oggetto != null && nome.Equals(oggetto.nome);

        }

        public override int GetHashCode()
        {
            return nome.GetHashCode();
        }
    }

}
