using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Firebase.Database;
using System.IO;
using Plugin.Media.Abstractions;
using Firebase.Storage;
using SelnoNix.Comparatori;
using Xamarin.Forms;
using Plugin.FirebasePushNotification;
using Firebase.Auth;
using Newtonsoft.Json;
using Firebase.Database.Query;
using Newtonsoft.Json.Linq;

using SelnoNix.Oggetti;
using SelnoNix.Proprietario.Statistiche;
using SelnoNix.Utility;
namespace SelnoNix.Firebase
{
	class FunzioniFirebase
	{
		// firebase
		// ----------------------------------------------------------------------------------
		public static FirebaseClient client = new FirebaseClient("https://app-database.example", new FirebaseOptions {
			AuthTokenAsyncFactory = () => FirebaseToken
		});
		public const String ApiKey = "YOUR_FIREBASE_API_KEY";
		public const String StoragePath = "app-storage.example";
		public static Task<String> FirebaseToken { get; set; }
		// ----------------------------------------------------------------------------------
		/// <summary>
		/// Scarica i locali creando un dizionario a partire dall'indentificativo del locale
		/// </summary>
		/// <returns>The to locale.</returns>
		public static async Task<Dictionary<String, OggettoLocale>> GetId2Locale()
		{
			// The database keys are unique, so ToDictionary cannot meet a duplicate IDlocale.
			return (await client.Child("Locali").OnceAsync<OggettoLocale>()).Select(item => new OggettoLocale()
			{
				Nome = item.Object.Nome,
				Abilitato = item.Object.Abilitato,
				Cap = item.Object.Cap,
				Città = item.Object.Città,
				Latitudine = item.Object.Latitudine,
				Longitudine = item.Object.Longitudine,
				ColoreFont = item.Object.ColoreFont,
				ColorePagina = item.Object.ColorePagina,
				Descrizione = item.Object.Descrizione,
				EmailLocale = item.Object.EmailLocale,
				Font = item.Object.Font,
				ImmagineCopertina = item.Object.ImmagineCopertina,
				Nascosto = item.Object.Nascosto,
				Proprietario = item.Object.Proprietario,
				Regione = item.Object.Regione,
				SitoWeb = item.Object.SitoWeb,
				Telefono = item.Object.Telefono,
				Indirizzo = item.Object.Indirizzo,
				PaginaFacebook = item.Object.PaginaFacebook,
				IDlocale = item.Key
			}).ToDictionary(l => l.IDlocale);

		}


		public static async Task<Dictionary<String, List<OggettoMessaggio>>> scaricaMessaggi(String ID)
		{
			Dictionary<String, List<OggettoMessaggio>> da_ritornare = new Dictionary<string, List<OggettoMessaggio>>();
			// Any failure inside, such as a message missing Testo, Mittente, Tipo or Data, ends
			// the loop. The conversations already built are returned, so the caller never gets an
			// exception and may get a partial dictionary.
			try
			{
				// Messaggi/ID is keyed by conversation. Each child maps message ids to JSON
				// objects, and those keys become IDMessaggio.
				foreach (var conversazione in (await client.Child("Messaggi").Child(ID).OnceAsync<Dictionary<String, Object>>()).ToList())
				{
					List<OggettoMessaggio> messaggi = new List<OggettoMessaggio>();
					Dictionary<String, Object> contenuto = conversazione.Object;

					foreach (String id_messaggio in contenuto.Keys)
					{
						JObject singolo = contenuto[id_messaggio] as JObject;

						OggettoMessaggio messaggio = new OggettoMessaggio();
						messaggio.IDMessaggio = id_messaggio;
						messaggio.Testo = singolo.GetValue("Testo").ToString();
						messaggio.Mittente = singolo.GetValue("Mittente").ToString();
						messaggio.Tipo = singolo.GetValue("Tipo").ToString();
						// Data may be stored with a fractional part, so it is parsed as a Double
						// and then truncated toward zero. For example, 1500000000000.7 becomes
						// 1500000000000.
						messaggio.Data = (long)Double.Parse(singolo.GetValue("Data").ToString());
						// IDEvento, IDLocale and Immagine are optional, so each one is read only
						// when present and otherwise left at its default.
						if (singolo.GetValue("IDEvento") != null)
							messaggio.IDEvento = singolo.GetValue("IDEvento").ToString();
						if (singolo.GetValue("IDLocale") != null)
							messaggio.IDLocale = singolo.GetValue("IDLocale").ToString();
						if (singolo.GetValue("Immagine") != null)
							messaggio.indirizzo_contenuto = singolo.GetValue("Immagine").ToString();
						messaggi.Add(messaggio);

					}
					da_ritornare[conversazione.Key] = messaggi;
				}
			}
			catch (Exception e)
			{
				
			}
			return da_ritornare;
		}
		/// <summary>
		/// Serve a scaricare tutti i proprietari, quando mi arriva una notifica
		/// </summary>
		/// <returns>The proprietari.</returns>
		public static async Task<List<OggettoProprietario>> scaricaProprietari()
		{
			return (await client.Child("Proprietari").OnceAsync<OggettoProprietario>()).Select(item => new OggettoProprietario()
			{
				ID = item.Key,
				Nome = item.Object.Nome,
				Cognome = item.Object.Cognome,
				cellulare = item.Object.cellulare,
				ImmagineProfilo = item.Object.ImmagineProfilo,
			
			}).ToList();


		}

		/// <summary>
		/// Scarica eventi qualsiasi e li ritorna, serve per generare la homepage
		/// </summary>
		/// <returns>The eventi tutti.</returns>
		public static async Task<List<OggettoEvento>> scaricaEventi()
		{
			return (await client.Child("Eventi").OnceAsync<OggettoEvento>()).Select(item => new OggettoEvento()
			{
				IDEvento = item.Key,
				Artista = item.Object.Artista,
				Descrizione = item.Object.Descrizione,
				DescrizioneTavolo = item.Object.DescrizioneTavolo,
				Descrizione_restrizioni = item.Object.Descrizione_restrizioni,
				Eta = item.Object.Eta,
				EventoTop = item.Object.EventoTop,
				FineEvento = item.Object.FineEvento,
				Genere = item.Object.Genere,
				Restrizioni = item.Object.Restrizioni,
				ImmagineCopertina = item.Object.ImmagineCopertina,
				InizioEvento = item.Object.InizioEvento,
				Locale = item.Object.Locale,
				NomeEvento = item.Object.NomeEvento,
				NumeroPrevendite = item.Object.NumeroPrevendite,
				NumeroTavoli = item.Object.NumeroTavoli,
				PagamentoLocale = item.Object.PagamentoLocale,
				Prezzo = item.Object.Prezzo,
				PrezzoTavolo = item.Object.PrezzoTavolo,
				Saldato = item.Object.Saldato,
				Tipo = item.Object.Tipo,
				nLista = item.Object.nLista,
				nPartecipanti = item.Object.nPartecipanti,
				nPrevendita = item.Object.nPrevendita,
				nHangover = item.Object.nHangover,
				nTavoli = item.Object.nTavoli,
				nTavoliPrenotati = item.Object.nTavoliPrenotati
			}).ToList();
		}
		/// <summary>
        /// ritorna tutti i locali passato {IDPropietario}
		/// Ecco il metodo con il quale ritorno l'elenco dei locali appartenenti ad un proprietario
		/// </summary>
		/// <returns>The locali proprietario.</returns>
		/// <param name="IDProprietario">Identificativo proprietario.</param>
		public static async Task<Dictionary<String, OggettoLocale>> getLocaliProprietario(String IDProprietario)
		{
			var locali = (await client.Child("Locali").OnceAsync<OggettoLocale>()).Select(item => new OggettoLocale()
			{
				Nome = item.Object.Nome,
				Abilitato = item.Object.Abilitato,
				Cap = item.Object.Cap,
				Città = item.Object.Città,
				Latitudine = item.Object.Latitudine,
				Longitudine = item.Object.Longitudine,
				ColoreFont = item.Object.ColoreFont,
				ColorePagina = item.Object.ColorePagina,
				Descrizione = item.Object.Descrizione,
				EmailLocale = item.Object.EmailLocale,
				Font = item.Object.Font,
				ImmagineCopertina = item.Object.ImmagineCopertina,
				Nascosto = item.Object.Nascosto,
				Proprietario = item.Object.Proprietario,
				Regione = item.Object.Regione,
				SitoWeb = item.Object.SitoWeb,
				Telefono = item.Object.Telefono,
				Indirizzo = item.Object.Indirizzo,
				PaginaFacebook = item.Object.PaginaFacebook,
				IDlocale = item.Key
			}).Where(locale => locale.Proprietario.Equals(IDProprietario))
			.ToDictionary(oggetto => oggetto.IDlocale, oggetto => oggetto);

			foreach (OggettoLocale locale in locali.Values)
			{
				// Colours are generated only for the owner's venues, after filtering, so venues
				// returned by GetId2Locale never get them.
				locale.generaColoriLocale();
			}
			return locali;
		}
		/// <summary>
		/// Funzione che mi ritorna tutti gli utenti indicizzati per identificativo
		/// </summary>
		/// <returns>The utenti.</returns>
		public static async Task<Dictionary<String, OggettoUtente>> getUtenti2Id()
		{
			// The dictionary is keyed by the database key, which becomes IDutente, and the other
			// fields are copied one by one.
			return (await client.Child("Utenti").OnceAsync<OggettoUtente>()).Select(item => new OggettoUtente()
			{
				Cellulare = item.Object.Cellulare,
				DataDiNascita = item.Object.DataDiNascita,
				Cognome = item.Object.Cognome,
				Citta = item.Object.Citta,
				ConversioniRimaste = item.Object.ConversioniRimaste,
				Privacy = item.Object.Privacy,
				Email = item.Object.Email,
				IDutente = item.Key,
				ImmagineProfilo = item.Object.ImmagineProfilo,
				Nome = item.Object.Nome,
				Regione = item.Object.Regione,
				Sesso = item.Object.Sesso,
				FBLiked = item.Object.FBLiked,
				FBShared = item.Object.FBShared,
				isPR = item.Object.isPR,
				LikeTotali = item.Object.LikeTotali,
				nAmici = item.Object.nAmici,
				NuoviLike = item.Object.NuoviLike,
				PuntiHangover = item.Object.PuntiHangover
			}).ToDictionary(item => item.IDutente, item => item);
		}
		/// <summary>
		/// Funzione per scaricare tutti gli eventi di un locale
		/// </summary>
		/// <returns>The eventi del locale.</returns>
		public static async Task<List<OggettoEvento>> eventidaLocale(String IDLocale)
		{
			List<OggettoEvento> da_ritornare = new List<OggettoEvento>();
			try
			{
				// All events are downloaded and filtered on the client. An event whose Locale is
				// null throws inside the try, which makes the whole result empty.
				var eventi = await client.Child("Eventi").OnceAsync<OggettoEvento>();
				da_ritornare = (from item in eventi

								select new OggettoEvento()
								{
									IDEvento = item.Key,
									Artista = item.Object.Artista,
									Descrizione = item.Object.Descrizione,
									DescrizioneTavolo = item.Object.DescrizioneTavolo,
									Descrizione_restrizioni = item.Object.Descrizione_restrizioni,
									Eta = item.Object.Eta,
									EventoTop = item.Object.EventoTop,
									FineEvento = item.Object.FineEvento,
									Genere = item.Object.Genere,
									Restrizioni = item.Object.Restrizioni,
									ImmagineCopertina = item.Object.ImmagineCopertina,
									InizioEvento = item.Object.InizioEvento,
									Locale = item.Object.Locale,
									NomeEvento = item.Object.NomeEvento,
									NumeroPrevendite = item.Object.NumeroPrevendite,
									NumeroTavoli = item.Object.NumeroTavoli,
									PagamentoLocale = item.Object.PagamentoLocale,
									Prezzo = item.Object.Prezzo,
									PrezzoTavolo = item.Object.PrezzoTavolo,
									Saldato = item.Object.Saldato,
									Tipo = item.Object.Tipo,
									nLista = item.Object.nLista,
									nPartecipanti = item.Object.nPartecipanti,
									nPrevendita = item.Object.nPrevendita,
									nHangover = item.Object.nHangover,
									nTavoli = item.Object.nTavoli,
									nTavoliPrenotati = item.Object.nTavoliPrenotati
								}).Where(item => item.Locale.Equals(IDLocale)).ToList();

			}
			catch (Exception)
			{

			}
			return da_ritornare;
		}
		/// <summary>
		/// Funzione che scarica utente da identificativo e lo ritorna
		/// </summary>
		/// <returns>The utente.</returns>
		/// <param name="IDUtente">Identificativo utente.</param>
		public static async Task<OggettoUtente> GetOggettoUtente(String IDUtente)
		{
			return await client.Child("Utenti").Child(IDUtente).OnceSingleAsync<OggettoUtente>();
		}
		/// <summary>
		/// Funzione che scarica locale da identificativo e lo ritorna
		/// </summary>
		/// <returns>The locale.</returns>
		/// <param name="IDLocale">Identificativo locale.</param>
		public static async Task<OggettoLocale> GetOggettoLocale(String IDLocale)
		{
			return await client.Child("Locali").Child(IDLocale).OnceSingleAsync<OggettoLocale>();
		}
		/// <summary>
		/// Funzione che scarica gli utenti in prevendita di un evento dato l'id
		/// </summary>
		/// <returns>The prevendite.</returns>
		public static async Task<List<OggettoUtente>> GetPrevenditaEvento(String IDEvento)
		{
			// The values under Prevendita/IDEvento are user ids. The result follows the order of
			// the user dictionary, not the booking order. An id with no user record is dropped,
			// and an id booked twice still appears once.
			IReadOnlyCollection<FirebaseObject<String>> elenco = await client.Child("Prevendita").Child(IDEvento).OnceAsync<String>();
			List<OggettoUtente> listaUtenti = new List<OggettoUtente>();
			List<String> Identificatori = elenco.Select(item => item.Object).ToList();
			// Every user is downloaded on each call, so the cost grows with the whole user base,
			// not with the size of the event.
			Dictionary<String, OggettoUtente> id2User = await getUtenti2Id();
			foreach (KeyValuePair<String, OggettoUtente> s in id2User)
				if (Identificatori.Contains(s.Key))
					listaUtenti.Add(id2User[s.Key]);
			return listaUtenti;
		}

		public static async Task<List<OggettoCollaboratore>> scaricaCollaboratori()
		{
			var elenco = await client.Child("Collaboratori").OnceAsync<OggettoCollaboratore>();
			var da_ritornare = new List<OggettoCollaboratore>();
			List<OggettoCollaboratore> collaboratori = (from item in elenco
											 select new OggettoCollaboratore()
											 {
												 ID = item.Key,
												 Nome = item.Object.Nome,
												 Cognome = item.Object.Cognome,
												 ImmagineProfilo = item.Object.ImmagineProfilo,
											 })
				.ToList();
			if (collaboratori != null)
				da_ritornare = collaboratori;
			return da_ritornare;

		}

		/// <summary>
		/// Funzione che scarica gli utenti dei tavoli di un evento dato l'ID   
		/// </summary>
		/// <returns>The utenti tavoli.</returns>
		public static async Task<List<OggettoUtente>> GetUtentiTavoliEvento(String IDEvento)
		{
			var elenco = await client.Child("Tavoli").Child(IDEvento).OnceAsync<String>();
			List<OggettoUtente> listaUtenti = new List<OggettoUtente>();
			List<String> Identificatori = (from item in elenco
										   select item.Object)
				.ToList();

			Dictionary<String, OggettoUtente> id2User = (await getUtenti2Id());

			foreach (KeyValuePair<String, OggettoUtente> s in id2User)
				if (Identificatori.Contains(s.Key))
					listaUtenti.Add(id2User[s.Key]);
			return listaUtenti;
		}

		public static async Task<List<OggettoUtente>> GetListaEvento(String IDEvento)
		{
			var elenco = await client.Child("Lista").Child(IDEvento).OnceAsync<String>();
			List<OggettoUtente> listaUtenti = new List<OggettoUtente>();
			List<String> Identificatori = (from item in elenco
										   select item.Object)
				.ToList();

			Dictionary<String, OggettoUtente> id2Utente = await getUtenti2Id();

			foreach (KeyValuePair<String, OggettoUtente> s in id2Utente)
				if (Identificatori.Contains(s.Key))
					listaUtenti.Add(id2Utente[s.Key]);
			return listaUtenti;
		}


		/// <summary>
		/// Funzione che dato l'id del collaboratori, recupera i suoi locali
		/// </summary>
		/// <returns>The locali collaboratore.</returns>
		/// <param name="IDCollab">Identificativo collaboratore.</param>
		public static async Task<List<OggettoLocale>> GetLocaliCollaboratore(String IDCollab)
		{
			var tutti_locali = await GetId2Locale();
			var locali_correnti = new List<OggettoLocale>();

			try
			{

				// CollaboratoriLocali is keyed by venue id, and each child is keyed by
				// collaborator id. Only the keys are read, and the values are ignored.
				var locali_collab = await client.Child("CollaboratoriLocali").OnceAsync<Dictionary<String, String>>();
				//per ogni collaboratore leggo la sua lista di locali
				foreach (var item in locali_collab)
				{
					String key_locale = item.Key;
					var d = item.Object;
					foreach (String l in d.Keys)
					{
						//guardo se c'è il mio collaboratore
						if (l.Equals(IDCollab))
						{
							//controllo che sia incluso nei locali abilitati a questo collaboratore
							if (tutti_locali.Keys.Contains(key_locale))
							{
								locali_correnti.Add(tutti_locali[key_locale]);

							}
						}
					}
				}
			}
			catch (FirebaseException e)
			{

			}
			return locali_correnti;
		}

		/// <summary>
		/// Scarica gli eventi passando come parametro la lista di locali che si vuole passare come argomento
		/// </summary>
		/// <returns>The eventida locali.</returns>
		/// <param name="input">Input lista di locali.</param>
		public static async Task<List<OggettoEvento>> eventidaLocali(List<OggettoLocale> input)
		{
			List<OggettoEvento> da_ritornare = new List<OggettoEvento>();
			//scarica tutti gli eventi
			var eventi = await scaricaEventi();
			//li itera 
			foreach (OggettoLocale locale in input)
			{
				//guarda se appartengono a qualcuno dei locali in input
				foreach (OggettoEvento x in eventi)
				{
					//se appartengono li aggiunge ad elenco da ritornare
					if (x.Locale.Equals(locale.IDlocale))
					{
						da_ritornare.Add(x);
					}
				}
			}
			//ordino da ritornare secondo la data di fine evento
			if (da_ritornare.Count > 1)
				da_ritornare.Sort(new ComparatoreEventiDataFine());
			return da_ritornare;
		}

		/// <summary>
		/// inserendo come ID un identificativo proprietario mi ritorna il suo oggetto
		/// </summary>
		/// <returns>The proprietario.</returns>
		/// <param name="ID">Identificativo proprietario.</param>
		public static async Task<OggettoProprietario> GetProprietario(String ID)
		{
			try
			{
				OggettoProprietario da_ritornare = await (client.Child("Proprietari").Child(ID).OnceSingleAsync<OggettoProprietario>());
				// The node does not carry its own key, so the id is copied in from the path. A
				// missing node comes back null, so this assignment throws and the method returns
				// null.
				da_ritornare.ID = ID;
				return da_ritornare;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static async Task<OggettoCollaboratore> GetCollaboratore(String ID)
		{

			try
			{
				OggettoCollaboratore da_ritornare = await client.Child("Collaboratori").Child(ID).OnceSingleAsync<OggettoCollaboratore>();
				// The same as for owners: a missing node or any read error returns null instead of
				// throwing.
				da_ritornare.ID = ID;
				return da_ritornare;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static async Task<int> cancellaCredenziali(String token)
		{
			FirebaseAuthProvider auth = new FirebaseAuthProvider(new FirebaseConfig(ApiKey));
			// A failed deletion propagates as an exception. The return value is always 1 when the
			// call completes.
			await auth.DeleteUser(token);
			return 1;
		}



		public static async Task<String> caricaImmagine(String path, Stream stream)
		{


			var opzioni = new FirebaseStorageOptions
			{
				AuthTokenAsyncFactory = () => FirebaseToken,
				ThrowOnCancel = true
			};

			FirebaseStorage storage = new FirebaseStorage(StoragePath, opzioni);
			try
			{
				// On success the result is the download URL of the stored file.
				return await storage
	.Child(path)
	.PutAsync(stream);


			}
			catch (Exception e)
			{
				// This needs Application.Current.MainPage to be set. After the alert the method
				// returns null, so callers must treat null as a failed upload.
				await Application.Current.MainPage.DisplayAlert("Errore di Storage", "Prova a caricare di nuovo la foto", "Ok");

			}
			return null;

		}



		/// <summary>
		/// Serve a caricare un oggetto generico dato il path del database. null -> error
		/// </summary>
		/// <returns>Oggetto da caricare String /int double bool</returns>
		public static async Task<Object> caricaOggettoFirebase(String path, Object daCaricare)
		{
			try
			{
				// PutAsync replaces the whole node at path. The input object is returned on
				// success, and null signals failure.
				await client.Child(path).PutAsync(daCaricare);

			}
			catch (Exception e)
			{
				return null;
			}
			return daCaricare;
		}
		/// <summary>
		/// Serve a scaricare i tassi di cambio dalla memoria dei pagamenti 
		/// </summary>
		/// <returns>The tassi di cambio.</returns>
		public static async Task<Dictionary<String, double>> GetTassiCambio()
		{
			return (await client.Child("TassiCambio").OnceAsync<double>()).Select(item => new
			{
				Currency = item.Key,
				Val = item.Object
			}).ToDictionary(item => item.Currency, item => item.Val);

		}

		/// <summary>
		/// Ritorna il timestamp attuale
		/// </summary>
		/// <returns>The data.</returns>
		public static async Task<long> getData()
		{

			// Local time is used, not UTC. Nothing is awaited, so this completes synchronously.
			return DateTimeConverter.DataTimeToUnixTimeStamp(DateTime.Now);
		}

		public static async Task<bool> EliminaOggetto(String path)
		{
			//controlla se la lista partecipante ha elementi al suo interno
			if (await (client.Child(path).OnceSingleAsync<Object>()) == null)
				return false;
			else
			{
				await client.Child(path).DeleteAsync();
				return true;
			}
		}
		/// <summary>
		/// Funzione che serve a scaricare tutti i pr presenti e a ritornarli
		/// </summary>
		/// <returns>The pr.</returns>

		public static async Task<List<OggettoUtente>> scaricaPR()
		{
			List<OggettoUtente> pr = new List<OggettoUtente>();
			try
			{

				// Every user is downloaded and the isPR filter runs on the client.
				List<FirebaseObject<OggettoUtente>> elenco_pr = (await client.Child("Utenti")
																 .OnceAsync<OggettoUtente>())
																 .Where(item => item.Object.isPR).ToList();


				// An empty result returns a fresh list. An error returns whatever pr held, which
				// is also empty at that point.
				if (elenco_pr.Count == 0)
				{
					return new List<OggettoUtente>();
				}

				pr = (from item in elenco_pr
					  select new OggettoUtente()
					  {
						  Cellulare = item.Object.Cellulare,
						  DataDiNascita = item.Object.DataDiNascita,
						  Cognome = item.Object.Cognome,
						  Citta = item.Object.Citta,
						  ConversioniRimaste = item.Object.ConversioniRimaste,
						  Privacy = item.Object.Privacy,
						  Email = item.Object.Email,
						  IDutente = item.Key,
						  ImmagineProfilo = item.Object.ImmagineProfilo,
						  Nome = item.Object.Nome,
						  Regione = item.Object.Regione,
						  Sesso = item.Object.Sesso,
						  FBLiked = item.Object.FBLiked,
						  FBShared = item.Object.FBShared,
						  isPR = item.Object.isPR,
						  LikeTotali = item.Object.LikeTotali,
						  nAmici = item.Object.nAmici,
						  NuoviLike = item.Object.NuoviLike,
						  PuntiHangover = item.Object.PuntiHangover

					  }).ToList();


			}
			catch (Exception e)
			{
			}

			return pr;
		}

		public static async Task<List<OggettoUtente>> scaricaPrLocale(String IDLocale)
		{
			var elenco_pr = await scaricaPR();
			var pr_locale_corrente = new List<OggettoUtente>();
			// The Pr node is not read at all when there are no PRs.
			if (elenco_pr == null || elenco_pr.Count == 0)
				return new List<OggettoUtente>();
			var locale_pr = await client.Child("Pr").OnceAsync<Dictionary<String, String>>();

			foreach (var item in locale_pr)
			{
				String key_locale = item.Key;
				var d = item.Object;
				// Pr is keyed by venue id, and each child is keyed by PR user id. Only the entry
				// for IDLocale contributes.
				if (key_locale.Equals(IDLocale))
				{
					foreach (String s in d.Keys)
					{
						foreach (OggettoUtente u in elenco_pr)
						{
							if (u.IDutente.Equals(s))
							{
								pr_locale_corrente.Add(u);
							}
						}


					}
				}
			}
			return pr_locale_corrente;
		}

		public static async Task<List<OggettoUtente>> scaricaPrLocali(List<OggettoLocale> locali)
		{
			List<OggettoUtente> da_ritornare = new List<OggettoUtente>();
			var tutti_pr = await scaricaPR();
			var locale_pr = await client.Child("Pr").OnceAsync<Dictionary<String, String>>();

			foreach (var locale_esame in locale_pr)
			{
				//se è il locale corrente
				if (locali.Find(locale => locale.IDlocale.Equals(locale_esame.Key)) != null)
				{
					//allora mi scorro tutti i suoi pr
					foreach (String s in locale_esame.Object.Keys)
					{
						//cerco se c'è questo utente nella lista
						foreach (OggettoUtente u in tutti_pr)
						{
							//se si lo aggiungo alla lista ritornata
							if (u.IDutente.Equals(s))
							{
								// There is no de-duplication here. A PR linked to two of the given
								// venues appears twice.
								da_ritornare.Add(u);
							}
						}
					}
				}
			}
			return da_ritornare;
		}

		public static async Task<List<OggettoVenditePrEvento>> scaricaBigliettiVenduti(List<OggettoUtente> pr_input)
		{
			List<OggettoVenditePrEvento> da_ritornare = new List<OggettoVenditePrEvento>();
			var eventi_pr = await client.Child("BigliettiVenduti").OnceAsync<Dictionary<String, Object>>();
			try
			{

				//itero il dizionario scaricato
				foreach (var item in eventi_pr)
				{
					//se riesco ad associrare ad uno di quelli iniziali 
					foreach (OggettoUtente pr in pr_input)
					{
						// BigliettiVenduti is keyed by PR user id. Entries for PRs not in pr_input
						// are ignored.
						if (pr.IDutente.Equals(item.Key))
						{
							//mi scarico tutto le cose
							Dictionary<String, Object> d = item.Object;
							foreach (String IDevento in d.Keys)
							{
								//castare da object a dictionary
								JObject element = d[IDevento] as JObject;
								// Each event entry must convert to a map of integers. A conversion
								// failure ends the loop, and the results gathered so far are
								// returned.
								Dictionary<String, int> venduti_per_tipo = element.ToObject<Dictionary<String, int>>();
								foreach (String tipo in venduti_per_tipo.Keys)
								{
									OggettoVenditePrEvento singolo = new OggettoVenditePrEvento();
									singolo.IDpr = pr.IDutente;
									singolo.IDEvento = IDevento;
									singolo.venduti_tipo[tipo] = (int)element[tipo];
									da_ritornare.Add(singolo);
								}

							}
						}
					}

				}
			}
			catch (Exception e)
			{

			}

			return da_ritornare;

		}
		/// <summary>
		/// Serve a ritornare oggetti collaboratori locale basandomi solo su CollaboratoriLocale/id
		/// </summary>
		/// <returns>The locale.</returns>
		/// <param name="ID">Identification.</param>
		public static async Task<List<OggettoCollaboratore>> CollaboratoriLocale(String ID)
		{
			List<OggettoCollaboratore> elenco_collab = await scaricaCollaboratori();

			var collab_locale_corrente = new List<OggettoCollaboratore>();
			// With no collaborators at all, the link table is not downloaded.
			if (elenco_collab.Count == 0)
				return new List<OggettoCollaboratore>();
			var collab_locali = await client.Child("CollaboratoriLocali").OnceAsync<Dictionary<String, String>>();

			foreach (var item in collab_locali)
			{
				String key_locale = item.Key;
				var d = item.Object;
				// Only the CollaboratoriLocali entry whose key equals ID is used. Its keys are
				// collaborator ids.
				if (key_locale.Equals(ID))
				{
					foreach (String s in d.Keys)
					{
						foreach (OggettoCollaboratore u in elenco_collab)
						{
							if (u.ID.Equals(s))
							{
								collab_locale_corrente.Add(u);
							}
						}


					}
				}
			}
			return collab_locale_corrente;
		}
		/// <summary>
		/// Scarica i collaboratori presenti nel firebase dati i locali in input e li ritorna
		/// </summary>
		/// <returns>The collaboratori locale.</returns>
		/// <param name="input">Input.</param>
		public static async Task<List<OggettoCollaboratore>> getCollaboratoriLocali(List<OggettoLocale> input)
		{
			//scarico tutti i collaboratori, non solo quelli interessati
			List<OggettoCollaboratore> elenco_collab = await scaricaCollaboratori();
			//inizializzo la lista da ritornare
			List<OggettoCollaboratore> da_ritornare = new List<OggettoCollaboratore>();

			//scarico i ponti di contatto tra collaboratori e locali
			var collab_locali = await client.Child("CollaboratoriLocali").OnceAsync<Dictionary<String, String>>();
			//i locali interessanti
			foreach (var locale_esame in collab_locali)
			{
				//se è il locale corrente
				if (input.Find(locale => locale.IDlocale.Equals(locale_esame.Key)) != null)
				{
					//allora mi scorro tutti i suoi collaboratori
					foreach (String s in locale_esame.Object.Keys)
					{
						//cerco se c'è questo collaboratore nella lista
						foreach (OggettoCollaboratore u in elenco_collab)
						{
							//se si lo aggiungo alla lista ritornata
							if (u.ID.Equals(s) && !da_ritornare.Contains(u))
							{
								da_ritornare.Add(u);
							}
						}
					}
				}
			}
			return da_ritornare;
		}
		/// <summary>
		/// Scarica i partecipanti a un determinato evento
		/// gestito il caso in cui sia in uno stato di eccezione
		/// </summary>
		/// <returns>The lista evento.</returns>
		/// <param name="IDEvento">Identificativo evento.</param>
		public static async Task<List<String>> GetPartecipantiEvento(String IDEvento)
		{
			try
			{

				// Any read error, including a missing event, yields an empty list instead of an
				// exception.
				return (await client.Child("Partecipanti").Child(IDEvento).OnceAsync<String>()).Select(item => item.Object).ToList();
			}
			catch (Exception)
			{
				return new List<String>();
			}
		}
		/// <summary>
		/// funzione che serve a impostare un evento come pagato
		/// </summary>
		/// <returns>The evento.</returns>
		/// <param name="IDEvento">Identificativo evento.</param>
		public static async Task saldaEvento(String IDEvento)
		{
			// Only the Saldato flag is written, and the rest of the event record is left
			// untouched.
			await client.Child("Eventi").Child(IDEvento).Child("Saldato").PutAsync(true);
		}
		/// <summary>
		/// Scarica il numero di partecipanti a un determinato evento
		/// </summary>
		/// <returns>The numero partecipanti.</returns>
		/// <param name="IDEvento">Identificativo evento.</param>
		public static async Task<int> scaricaNumPartecipanti(String IDEvento)
		{
			// nPartecipanti is read as a map from which only one value is taken.
			var d = await client.Child("Eventi/" + IDEvento + "/nPartecipanti").OnceSingleAsync<Dictionary<String, int>>();
			// First throws when the map is empty, and a missing node makes d null. Either case
			// reaches the caller as an exception.
			return d.Values.First();
		}

		/// <summary>
		/// Mi scarica l'oggetto evento partendo dall'ID, con la differenza che passiamo IDEvento come argomento.
		/// </summary>
		/// <returns>The evento.</returns>
		/// <param name="IDEvento">Identificativo evento.</param>
		public static async Task<OggettoEvento> GetOggettoEvento(String IDEvento)
		{
			var d = await client.Child("Eventi").Child(IDEvento).OnceSingleAsync<OggettoEvento>();
			// The key is not stored inside the node, so it is set from the argument. A missing
			// event makes d null, and this line throws.
			d.IDEvento = IDEvento;
			return d;
		}

	}
}
