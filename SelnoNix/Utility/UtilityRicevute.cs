/*
 * Builds the rows of an event's fee receipt from its counts, its prices and a table of rates. Four
 * amounts are computed, for list, presale, booked tables and standard tables, each with a rate
 * tier picked by a count. The event type decides which of them get a row, and a blank row and a
 * total of all four follow.
 */
using System;
using System.Collections.Generic;

using SelnoNix.Oggetti;
using SelnoNix.Ricevuta;

namespace SelnoNix.Utility
{
    public static class UtilityRicevute
    {
        public static List<InfoRicevuta> generaVociRicevuta(OggettoEvento input, Dictionary<string, double> tassi)
        {
			List<InfoRicevuta> voci = new List<InfoRicevuta>();
			// All four amounts are computed whatever the type. The presale and table helpers use a
			// zero rate for types that do not include them, so their share of the total is then
			// zero.
			double tassoLista = dovutoLista(input, tassi);
			double tassoPrevendita = dovutoPrevendita(input, tassi);
			double tassoTavoliPrenotati = dovutoTavoliPrenotati(input,tassi);
			double tassoTavoloStandard = dovutoTavoli(input, tassi);
						
			// A type other than the four listed adds no rows, yet the total below still includes
			// the list amount.
			switch (input.Tipo)
			{    
			   	case "Lista":
					voci.Add(new InfoRicevuta { Chiave = "% Lista", Numero = input.nLista.ToString(),
				  	Valore = tassoLista.ToString("C2", new System.Globalization.CultureInfo("it-IT")), Tasso = "" });										
			      	break;

				case "Lista+Prevendita":
					voci.Add(new InfoRicevuta { Chiave = "% Lista", Numero = input.nLista.ToString(), 
				  	Valore = tassoLista.ToString("C2", new System.Globalization.CultureInfo("it-IT")), Tasso = "" });
					voci.Add(new InfoRicevuta { Chiave = "% Prevendita", Numero = input.nPrevendita.ToString(),
				  	Valore = tassoPrevendita.ToString("C2", new System.Globalization.CultureInfo("it-IT")), Tasso = "" });				
				  	break;

				case "Lista+Tavolo":
					voci.Add(new InfoRicevuta { Chiave = "% Lista", Numero = input.nLista.ToString(), 
				  	Valore = tassoLista.ToString("C2", new System.Globalization.CultureInfo("it-IT")), Tasso = "" });
				 	voci.Add(new InfoRicevuta { Chiave = "% Tavoli Prenotati", Numero = input.nTavoliPrenotati.ToString(),
				  	Valore = tassoTavoliPrenotati.ToString("C2", new System.Globalization.CultureInfo("it-IT")), Tasso = "" });	
					voci.Add(new InfoRicevuta { Chiave = "% Tavoli", Numero = input.nTavoli.ToString(),
				  	Valore = tassoTavoloStandard.ToString("C2", new System.Globalization.CultureInfo("it-IT")), Tasso = "" });							
					break;

				case "Lista+Prevendita+Tavolo":
					voci.Add(new InfoRicevuta { Chiave = "% Lista", Numero = input.nLista.ToString(), 
				  	Valore = tassoLista.ToString("C2", new System.Globalization.CultureInfo("it-IT")), Tasso = "" });
					voci.Add(new InfoRicevuta { Chiave = "% Prevendita", Numero = input.nPrevendita.ToString(),
				  	Valore = tassoPrevendita.ToString("C2", new System.Globalization.CultureInfo("it-IT")), Tasso = "" });                         
                    voci.Add(new InfoRicevuta { Chiave = "% Tavoli Prenotati", Numero = input.nTavoliPrenotati.ToString(),
                    Valore = tassoTavoliPrenotati.ToString("C2", new System.Globalization.CultureInfo("it-IT")), Tasso = "" });
					voci.Add(new InfoRicevuta { Chiave = "% Tavoli", Numero = input.nTavoli.ToString(),
				  	Valore = tassoTavoloStandard.ToString("C2", new System.Globalization.CultureInfo("it-IT")), Tasso = "" });
					break;
			}	
			
			// Tasso is left null on these two rows, unlike the empty string on the others.
			voci.Add(new InfoRicevuta  { Chiave = "", Numero = "" , Valore = "" });		
			voci.Add(new InfoRicevuta { Chiave = "Totale", Numero = "", 
				Valore = (tassoLista + tassoPrevendita + tassoTavoliPrenotati + tassoTavoloStandard).ToString("C2", new System.Globalization.CultureInfo("it-IT")) });
			
			return voci;
		}

		/// <summary>
		/// Tiers by guest count are up to 50, 51 to 99, and 100 or more. Each rate is read from
		/// tassi by key, so a missing key throws KeyNotFoundException.
		/// </summary>
		private static double dovutoLista(OggettoEvento input, Dictionary<string, double> tassi)
		{
			double tassoLista = 0;
			if (input.Prezzo == 0)
			{
				if (input.nLista <= 50)
				{
					tassoLista = tassi["TassoGratuito50"];
				}
				if (input.nLista > 50 && input.nLista < 100)
				{
					tassoLista = tassi["TassoGratuito100"];
				}
				if (input.nLista >= 100)
				{
					tassoLista = tassi["TassoGratuito200"];
				}

				// A free event has no price to take a percentage of, so its rate is an amount
				// per guest.
				return input.nLista * tassoLista;
			}

			if (input.nLista <= 50)
			{
				tassoLista = tassi["TassoLista50"];
			}
			else if (input.nLista > 50 && input.nLista < 100)
			{
				tassoLista = tassi["TassoLista100"];
			}
			else if (input.nLista >= 100)
			{
				tassoLista = tassi["TassoLista200"];
			}

			// For a paid event the rate is a percentage of the price, charged per guest: Prezzo
			// 10, nLista 60 and TassoLista100 of 5 give 60 × 0.5 = 30.
			return input.nLista * ottieniPercentuale(input.Prezzo, tassoLista);
		}

		private static double dovutoPrevendita(OggettoEvento input, Dictionary<string, double> tassi)
		{
			double tassoPrevendita = 0;
			if (input.Tipo.Equals("Lista+Prevendita") || input.Tipo.Equals("Lista+Prevendita+Tavolo"))
			{
				if (input.nPrevendita <= 50)
				{
					tassoPrevendita = tassi["TassoPrevendita50"];
				}
				if (input.nPrevendita > 50 && input.nPrevendita < 100)
				{
					tassoPrevendita = tassi["TassoPrevendita100"];
				}
				if (input.nPrevendita >= 100)
				{
					tassoPrevendita = tassi["TassoPrevendita200"];
				}
			}
			
			// A presale count on a type without presale still gives zero, since the rate stays 0.
			return input.nPrevendita * ottieniPercentuale(input.Prezzo, tassoPrevendita);
		}

		private static double dovutoTavoli(OggettoEvento input, Dictionary<string, double> tassi)
		{
			double tassoTavolo = 0;
			if (input.Tipo == "Lista+Prevendita+Tavolo" || input.Tipo == "Lista+Tavolo")
			{
				// Table tiers are up to 5, 6 to 9, and 10 or more, applied as a percentage of
				// PrezzoTavolo.
				if (input.nTavoli <= 5)
				{
					tassoTavolo = tassi["TassoTP5"];
				}
				if (input.nTavoli > 5 && input.nTavoli < 10)
				{
					tassoTavolo = tassi["TassoTP10"];
				}
				if (input.nTavoli >= 10)
				{
					tassoTavolo = tassi["TassoTP12"];
				}
			}	

			return input.nTavoli * ottieniPercentuale(input.PrezzoTavolo, tassoTavolo);
		}

		private static double dovutoTavoliPrenotati(OggettoEvento input, Dictionary<string, double> tassi)
		{
			double tassoTavolo = 0;
			if (input.Tipo == "Lista+Prevendita+Tavolo" || input.Tipo == "Lista+Tavolo")
			{
				// Booked tables are charged only when PagamentoLocale is set. The tier is picked
				// by nTavoli, but the amount is multiplied by nTavoliPrenotati.
				if (input.PagamentoLocale)
				{
					if (input.nTavoli <= 5)
					{
						tassoTavolo = tassi["TassoTA5"];
					}
					if (input.nTavoli > 5 && input.nTavoli < 10)
					{
						tassoTavolo = tassi["TassoTA10"];
					}
					if (input.nTavoli >= 10)
					{
						tassoTavolo = tassi["TassoTA12"];
					}
				}
			}

			return input.nTavoliPrenotati * ottieniPercentuale(input.PrezzoTavolo, tassoTavolo);
		}

		/// <summary>
		/// Returns percentuale percent of tot, so 15 percent of 20 gives 3.
		/// </summary>
		private static double ottieniPercentuale(double tot, double percentuale)
		{
			return tot * percentuale / 100;
		}
	}
}
