/*
 * Sorts events so the one that ends latest comes first, and breaks ties with names in descending
 * order.
 */
using System;
using System.Collections.Generic;
using SelnoNix.Oggetti;

namespace SelnoNix.Comparatori
{
    #region Comparatori
    public class ComparatoreEventiDataFine : IComparer<OggettoEvento>
    {
        public int Compare(OggettoEvento x, OggettoEvento y)
        {
            // For x ending at 100 and y at 200, the value is 100, which is positive, so y sorts
            // first.
            int value = (int)(y.FineEvento - x.FineEvento);
            if (value == 0)
            {
                value = y.NomeEvento.CompareTo(x.NomeEvento);
            }
            return value;
        }
    }
    #endregion
}
