/*
 * Region record following the same pattern: nome drives ToString, Equals and GetHashCode.
 * Instances start from an empty name with a zero id and zero coordinates.
 */
using System;

namespace SelnoNix.Oggetti
{
    public class OggettoRegione
    {
        public String nome { get; set; }
        public int id { get; set; }
        public Double latitudine { get; set; }
        public Double longitudine { get; set; }

        public OggettoRegione()
        {
            nome ="";
            id = 0;
            latitudine = 0;
            longitudine = 0;
        }

        public override string ToString()
        {
            return nome;
        }

        public override Boolean Equals(Object obj)
        {
            OggettoRegione oggetto = (OggettoRegione)obj;
            
                // Calls Equals on the argument's name, so a null nome on the argument throws,
                // while a null nome here just yields false.
                return oggetto != null && oggetto.nome.Equals(nome);

        }

        public override int GetHashCode()
        {
            return nome.GetHashCode();
        }
    }
}
