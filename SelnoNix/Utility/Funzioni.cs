/*
 * Gathers app-wide helpers: shared string constants, credential storage in the platform account
 * store, a key-value cache over Application.Current.Properties, ID lookups that fall back to a
 * placeholder when nothing matches, camera and gallery pickers, a great-circle distance, per-event
 * chart entries and revenue totals, and loaders for embedded region and province JSON. The memory
 * helpers share one dictionary: salvaOggettoMemoria and caricaOggettoMemoria both check keys
 * through isInMemoria, and pulisciMemoria empties every key at once. The pickers show an alert and
 * return null instead of throwing when access is missing. graficoTotale and ricaviTotaliEvento
 * switch on the same Tipo strings, so a new event type must be added to both.
 */
using SelnoNix.Oggetti;
using Microcharts;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Pages;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Entry = Microcharts.Entry;

namespace SelnoNix.Utility
{
    /// <summary>
    /// Holds no instance state; its only state is the public static fields, which any caller can
    /// reassign at run time.
    /// </summary>
    public static class Funzioni
    {
        public static bool BETA = true;
        public static String PROPRIETARIO_CORRENTE = "utente_corrente";
        public static String COLLABORATORE_CORRENTE = "collaboratore_corrente";
        public static String LOCALI_COLLABORATORE = "locali_collab_corrente";
        public static String EVENTI_COLLABORATORE = "eventi_collab_corrente";

        public static String LOCALI_PROPRIETARIO = "locali_proprietario";
        public static String EVENTI_PROPRIETARIO = "eventi_proprietario";
        public static String MESSAGGI_PROPRIETARIO = "messaggi_proprietario";


        public static String MESSAGGI_COLLABORATORE = "messaggi_collaboratore";

        public static String RUBRICA_COLLABORATORE = "rubrica_collaboratore";
        public static String RUBRICA_PROPRIETARIO_PR = "rubrica_proprietario_PR";

        public static String RUBRICA_PROPRIETARIO_COLLAB = "rubrica_proprietario_COLLAB";
        public static string LOCALE_BLOCCATO_MESSAGE = "Il Locale è bloccato, contatta il team Hangover o consulta la sezione 'Ricevute'.";
        public static string LOCALE_NASCOSTO_MESSAGE = "Il Locale è nascosto e non è visibile dagli utenti.";

        public static double DISTANZA_DA_LOCALE = .4;
        /// <summary>
        /// A single shared mutable list, so adding or removing a genre here changes it for every
        /// reader of the field.
        /// </summary>
        public static List<string> LISTA_GENERI = new List<string> { "Misto", "Pop", "Commerciale", "Techno", "Elettronica", "Hip Hop", "Latina" };
        /// <summary>
        /// Updates the single account stored for the "SelnoNix" service, or creates one.
        /// Both email and password end up in the account's property bag.
        /// </summary>
        public static void SalvaCredenziali(string email, string password)
        {
            var account = AccountStore.Create().FindAccountsForService("SelnoNix").FirstOrDefault();
            // An existing account is updated through the indexer, which overwrites; a new account
            // uses Add, which cannot collide on its empty property bag.
            if (account != null)
            {
                account.Properties["email"] = email;
                account.Properties["password"] = password;
            }
            else
            {
                account = new Account();
                account.Properties.Add("password", password);
                account.Properties.Add("email", email);
            }

            // Any exception from Save is caught and discarded, so the caller cannot tell a failed
            // save from a successful one.
            try
            {

                AccountStore.Create().Save(account, "SelnoNix");

            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Builds one conversation per key in the dictionary's enumeration order; the key becomes
        /// both Mittente and ImmagineProfilo, and the message list is assigned by reference, so
        /// later edits to it show in the conversation. An empty dictionary gives an empty list.
        /// </summary>
        public static List<OggettoConversazione> generaConversazioni(System.Collections.Generic.Dictionary<String, List<OggettoMessaggio>> lista_mex)
        {
            List<OggettoConversazione> lista_conversazioni = new List<OggettoConversazione>();
            foreach (String id_con in lista_mex.Keys)
            {
                OggettoConversazione con = new OggettoConversazione();
                con.conversazione = lista_mex[id_con];
                con.Mittente = id_con;
                con.ImmagineProfilo = con.Mittente;
                lista_conversazioni.Add(con);
            }
            return lista_conversazioni;
        }
        /// <summary>
        /// Linear search on IDlocale where the first match in list order wins; with no match it
        /// returns a fresh placeholder named "Cancellato" with an orange page and an empty Font,
        /// which sends it down the default branches of SetterColori, e.g. font size 21. Callers
        /// always get a non-null object.
        /// </summary>
        public static OggettoLocale localeDaID(String ID, List<OggettoLocale> lista_locali)
        {
            OggettoLocale ret = new OggettoLocale();
            ret.Nome = "Cancellato";
            ret.ColoreFont = "Bianco";
            ret.ColorePagina = "Arancio";
            ret.Font = "";
            foreach (OggettoLocale l in lista_locali)
            {
                if (ID.Equals(l.IDlocale))
                {
                    return l;
                }
            }
            return ret;
        }
        /// <summary>
        /// Same pattern as localeDaID: the first owner with an equal ID wins, otherwise a new
        /// "Utente Cancellato" placeholder with an empty profile image is returned.
        /// </summary>
        public static OggettoProprietario proprietarioDaID(String ID, List<OggettoProprietario> lista_prop)
        {
            OggettoProprietario ret = new OggettoProprietario();
            ret.Nome = "Utente";
            ret.Cognome = "Cancellato";
            ret.ImmagineProfilo = "";
            foreach (OggettoProprietario p in lista_prop)
            {
                if (p.ID.Equals(ID))
                {
                    return p;
                }
            }
            return ret;
        }
        /// <summary>
        /// Identical to proprietarioDaID, applied to the collaborator list.
        /// </summary>
        public static OggettoCollaboratore collaboratoreDaID(String ID, List<OggettoCollaboratore> lista_collab)
        {
            OggettoCollaboratore ret = new OggettoCollaboratore();
            ret.Nome = "Utente";
            ret.Cognome = "Cancellato";
            ret.ImmagineProfilo = "";
            foreach (OggettoCollaboratore c in lista_collab)
            {
                if (c.ID.Equals(ID))
                {
                    return c;
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns a two-slot array {email, password}; both slots stay null when no account is
        /// stored or when either property is null, so callers must check the slots before use.
        /// </summary>
        public static String[] CaricaCredenziali()
        {
            var account = AccountStore.Create().FindAccountsForService("SelnoNix").FirstOrDefault();
            String[] str = new String[2];
            if (account != null)
            {
                if (account.Properties["email"] != null && account.Properties["password"] != null)
                {
                    str[0] = account.Properties["email"];
                    str[1] = account.Properties["password"];
                }
            }

            return str;

        }
        /// <summary>
        /// Removes every entry saved through salvaOggettoMemoria in one call.
        /// </summary>
        public static void pulisciMemoria()
        {
            Xamarin.Forms.Application.Current.Properties.Clear();

        }
        public static bool isInMemoria(String valore)
        {
            return Xamarin.Forms.Application.Current.Properties.Keys.Contains(valore);
        }

        /// <summary>
        /// Returns the stored object uncast, or null when the key is absent; a null stored under a
        /// present key also comes back as null, so the two cases cannot be told apart here.
        /// </summary>
        public static object caricaOggettoMemoria(String nome)
        {
            if (isInMemoria(nome))
            {

                return Xamarin.Forms.Application.Current.Properties[nome];

            }
            else return null;


        }

        /// <summary>
        /// Inserts or overwrites, so saving under an existing key replaces the value instead of
        /// failing as a bare Add on a duplicate key would.
        /// </summary>
        public static void salvaOggettoMemoria(String nome, object ogg)
        {

            if (isInMemoria(nome))
            {

                Xamarin.Forms.Application.Current.Properties[nome] = ogg;
            }
            else
            {
                Xamarin.Forms.Application.Current.Properties.Add(nome, ogg);
            }

        }

        /// <summary>
        /// Initialize must complete before IsPickPhotoSupported is read. When picking is supported
        /// the chosen photo is scaled with PhotoSize.Custom to 35 percent; when it is not, an alert
        /// is shown and null returned.
        /// </summary>
        public async static Task<MediaFile> apriGalleria()
        {
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore", "Non ho accesso alla galleria!", "OK");
                return null;
            }
            var dati = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                CustomPhotoSize = 35,
            });
            return dati;
        }

        /// <summary>
        /// Permissions are requested only when camera or storage is not yet granted, and the camera
        /// opens only when both end up granted; otherwise an alert is shown and null returned. Any
        /// exception along the way is caught and also yields null.
        /// </summary>
        public async static Task<MediaFile> apriFotocamera(String nomeFile)
        {
            await CrossMedia.Current.Initialize();
            try
            {
                var StorageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                var CameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);


                if ((CameraStatus != PermissionStatus.Granted || StorageStatus != PermissionStatus.Granted))
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);
                    CameraStatus = results[Permission.Camera];
                    StorageStatus = results[Permission.Storage];
                }

                if ((CameraStatus == PermissionStatus.Granted && StorageStatus == PermissionStatus.Granted))
                {

                    // Hardware is checked only after permissions, so a device without a camera
                    // still sees the permission prompt first.
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore", "Il dispositivo non dispone di fotocamera.", "OK");
                        return null;
                    }
                    // The photo is stored as nomeFile + ".jpg" in a "SelnoNix" directory, also
                    // saved to the album, offered for cropping and scaled to 35 percent.
                    var dati = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {

                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                        CustomPhotoSize = 35,
                        Directory = "SelnoNix",
                        Name = nomeFile + ".jpg",
                        SaveToAlbum = true,
                        AllowCropping = true,
                    });

                    return dati;
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore", "Non ho le autorizzazioni per accedere alla fotocamera.", "OK");
                    return null;
                }

            }
            catch (Exception ex)
            {

            }

            return null;
        }
        /// <summary>
        /// Maps an image width into three bands: 3500 or wider gives 1, over 2000 up to 3500 gives
        /// 2, anything else gives 3; e.g. 2500 gives 2 and exactly 2000 gives 3.
        /// </summary>
        private static int compressioneDaStream(MediaFile input)
        {
            double width = immagineDaStream(input).Width;
            if (width >= 3500)
                return 1;
            else if (width > 2000 && width <= 3500)
                return 2;
            else
                return 3;
        }
        /// <summary>
        /// The stream factory passed to FromStream runs when the image source is loaded, not here,
        /// so the IOException catch only covers setting the source; both paths return the same
        /// Image object.
        /// </summary>
        public static Xamarin.Forms.Image immagineDaStream(MediaFile input)
        {
            var immagine = new Xamarin.Forms.Image();
            try
            {
                immagine.Source = ImageSource.FromStream
                (() =>
                {
                    var stream = input.GetStream();
                    input.Dispose();
                    return stream;
                });
                return immagine;
            }
            catch (System.IO.IOException ex)
            {

            }
            return immagine;
        }

        /// <summary>
        /// Spherical law of cosines: dist starts as the cosine of the central angle between the two
        /// points and is then turned into degrees of arc.
        /// </summary>
        public static double Distance(double lat1, double lon1, double lat2, double lon2, Char unit)
        {
            double theta = lon1 - lon2;
            double dist = System.Math.Sin(deg2rad(lat1)) * System.Math.Sin(deg2rad(lat2)) + System.Math.Cos(deg2rad(lat1)) * System.Math.Cos(deg2rad(lat2)) * System.Math.Cos(deg2rad(theta));
            // Rounding can push the cosine slightly above 1 for identical points, so it is capped
            // at 1 before Acos, which would return NaN.
            dist = System.Math.Acos(System.Math.Min(dist, 1));
            dist = rad2deg(dist);
            // Each degree of arc is 60 nautical miles, times 1.1515 for statute miles; 'K' then
            // converts to kilometres and 'N' to nautical miles, while any other unit character
            // leaves statute miles. E.g. points one degree apart on the equator: 60 × 1.1515 =
            // 69.09 miles, about 111.19 km with 'K'.
            dist = dist * 60 * 1.1515;
            if (unit == 'K')
            {
                dist = dist * 1.609344;
            }
            else if (unit == 'N')
            {
                dist = dist * 0.8684;
            }
            return (dist);
        }

        private static double deg2rad(double deg)
        {
            return (deg * System.Math.PI / 180.0);
        }

        private static double rad2deg(double rad)
        {
            return (rad / System.Math.PI * 180.0);
        }

        /// <summary>
        /// Builds one Microcharts entry per sales channel that the event's Tipo uses, each labelled
        /// with its count; any Tipo not listed, including "Lista", falls to the single-entry
        /// default branch.
        /// </summary>
        public static Entry[] graficoTotale(this OggettoEvento input)
        {
            Entry[] chart = null;
            switch (input.Tipo)
            {
                case "Lista+Prevendita":

                    chart = new[]
                    {
                        new Entry(input.nLista)
                        {
                            Label = "Lista",
                            ValueLabel = input.nLista+"",
                            Color = SKColor.Parse("#003eff"),
                        },
                        new Entry(input.nPrevendita)
                        {
                            Label = "Prevendita",
                            ValueLabel = input.nPrevendita+"",
                            Color = SKColor.Parse("#abe6ff"),
                        },
                        new Entry(input.nHangover)
                        {
                            Label = "Punti Hangover",
                            ValueLabel = input.nHangover+"",
                            Color = SKColor.Parse("#ff7f00"),
                        },
                    };

                    break;
                case "Lista+Tavolo":
                    // The booked-tables slot exists only when PagamentoLocale is true: false gives
                    // 2 entries, true gives 3, and the same flag guards filling chart[2] below.
                    int dimension = (input.PagamentoLocale) ? 3 : 2;
                    chart = new Entry[dimension];
                    chart[0] = new Entry(input.nLista)
                    {
                        Label = "Lista",
                        ValueLabel = input.nLista + "",
                        Color = SKColor.Parse("#003eff")
                    };
                    chart[1] = new Entry(input.nTavoli)
                    {
                        Label = "Tavoli",
                        ValueLabel = input.nTavoli + "",
                        Color = SKColor.Parse("#abe6ff")
                    };
                    if (input.PagamentoLocale)
                        chart[2] = new Entry(input.nTavoliPrenotati)
                        {
                            Label = "Tavoli Prenotati",
                            ValueLabel = input.nTavoliPrenotati + "",
                            Color = SKColor.Parse("#a89333"),
                        };

                    break;
                case "Lista+Prevendita+Tavolo":

                    // Same rule with more channels: 4 entries, or 5 when PagamentoLocale is true;
                    // the event from eventodiTest produces 5.
                    int dimensions = (input.PagamentoLocale) ? 5 : 4;
                    chart = new Entry[dimensions];
                    chart[0] = new Entry(input.nLista)
                    {
                        Label = "Lista",
                        ValueLabel = input.nLista + "",
                        Color = SKColor.Parse("#003eff")
                    };
                    chart[1] = new Entry(input.nPrevendita)
                    {
                        Label = "Prevendita",
                        ValueLabel = input.nPrevendita + "",
                        Color = SKColor.Parse("#abe6ff")
                    };
                    chart[2] = new Entry(input.nHangover)
                    {
                        Label = "Punti Hangover",
                        ValueLabel = input.nHangover + "",
                        Color = SKColor.Parse("#ff7f00")
                    };
                    chart[3] = new Entry(input.nTavoli)
                    {
                        Label = "Tavoli",
                        ValueLabel = input.nTavoli + "",
                        Color = SKColor.Parse("#d1b843")
                    };
                    if (input.PagamentoLocale)
                        chart[4] = new Entry(input.nTavoliPrenotati)
                        {
                            Label = "Tavoli Prenotati",
                            ValueLabel = input.nTavoliPrenotati + "",
                            Color = SKColor.Parse("#a89333"),
                        };

                    break;
                default: // Scenario "Lista"

                    chart = new[]
                    {
                        new Entry(input.nLista)
                        {
                            Label = "Lista",
                            ValueLabel = input.nLista+"",
                            Color = SKColor.Parse("#ff7f00"),
                        }
                    };

                    break;
            }
            return chart;
        }

        /// <summary>
        /// Sums revenue per channel for the same Tipo cases as graficoTotale: list, presale and
        /// Hangover points are each priced at Prezzo, tables at PrezzoTavolo, and booked tables are
        /// added only when PagamentoLocale is true. Unknown types count list entries only.
        /// </summary>
        public static double ricaviTotaliEvento(this OggettoEvento input)
        {
            double result = 0.0;
            switch (input.Tipo)
            {
                case "Lista+Prevendita":

                    result = input.nPrevendita * input.Prezzo + input.nLista * input.Prezzo + input.nHangover * input.Prezzo;

                    break;
                case "Lista+Tavolo":

                    result = input.nTavoli * input.PrezzoTavolo + input.nLista * input.Prezzo;
                    result += (input.PagamentoLocale) ? input.nTavoliPrenotati * input.PrezzoTavolo : 0;

                    break;
                case "Lista+Prevendita+Tavolo":

                    // With eventodiTest: 0×1000 + 0×999 + 999×38 + 0×999 = 37962, then 5 booked
                    // tables × 1000 adds 5000, giving 42962.
                    result = input.nTavoli * input.PrezzoTavolo + input.nLista * input.Prezzo + input.Prezzo * input.nPrevendita + input.nHangover * input.Prezzo;
                    result += (input.PagamentoLocale) ? input.nTavoliPrenotati * input.PrezzoTavolo : 0;

                    break;
                default:

                    result = input.nLista * input.Prezzo;

                    break;
            }

            return result;
        }

        /// <summary>
        /// Reads the embedded resource "SelnoNix.FileSupporto.regioni.json", whose name follows the
        /// assembly's namespace and folder path; any failure, including a missing resource, leaves
        /// the empty list as the result.
        /// </summary>
        public static List<OggettoRegione> caricaRegioni()
        {
            List<OggettoRegione> result = new List<OggettoRegione>();
            try
            {
                using (JsonReader reader = new JsonTextReader(new StreamReader(typeof(Funzioni).GetTypeInfo().Assembly.GetManifestResourceStream("SelnoNix.FileSupporto.regioni.json"))))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    result = serializer.Deserialize<List<OggettoRegione>>(reader);
                }
            }
            catch (System.Exception)
            {

            }


            return result;
        }
        /// <summary>
        /// Same loader for comuni.json, deserialized as provinces; any failure yields an empty
        /// list.
        /// </summary>
        static List<OggettoProvincia> caricaProvincie()
        {
            List<OggettoProvincia> result = new List<OggettoProvincia>();
            try
            {
                using (JsonReader reader = new JsonTextReader(new StreamReader(typeof(Funzioni).GetTypeInfo().Assembly.GetManifestResourceStream("SelnoNix.FileSupporto.comuni.json"))))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    result = serializer.Deserialize<List<OggettoProvincia>>(reader);
                }
            }
            catch (System.Exception)
            {

            }

            return result;
        }

        /// <summary>
        /// Every region gets a key even when it has no provinces; each province is then appended to
        /// every region whose id equals its id_regione, so a province with no matching region is
        /// dropped. The nested loop costs regions × provinces comparisons.
        /// </summary>
        public static Dictionary<OggettoRegione, List<OggettoProvincia>> caricaDizionarioProvincie()
        {
            List<OggettoRegione> regioni = caricaRegioni();
            List<OggettoProvincia> provincie = caricaProvincie();
            Dictionary<OggettoRegione, List<OggettoProvincia>> dizionario = new Dictionary<OggettoRegione, List<OggettoProvincia>>();
            foreach (OggettoRegione reg in regioni)
            {
                dizionario[reg] = new List<OggettoProvincia>();
            }

            foreach (OggettoProvincia prov in provincie)
            {
                foreach (OggettoRegione reg in dizionario.Keys)
                {
                    if (reg.id == prov.id_regione)
                    {
                        dizionario[reg].Add(prov);
                    }
                }
            }
            return dizionario;
        }
        /// <summary>
        /// Returns the first geocoded position whose latitude and longitude are both non-zero;
        /// (0,0) is returned both when nothing qualifies and on any exception, so callers can only
        /// detect failure by comparing with it.
        /// </summary>
        public async static Task<Position> getPosizioneDaIndirizzo(String indirizzo)
        {
            var locator = new Geocoder();
            try
            {
                var approximateLocations = await locator.GetPositionsForAddressAsync(indirizzo);
                foreach (var position in approximateLocations)
                {
                    if (position.Longitude != 0 && position.Latitude != 0)
                        return position;
                }
            }
            catch (Exception e)
            {

            }
            return new Position(0, 0);
        }

        /// <summary>
        /// A fixed event of type "Lista+Prevendita+Tavolo" with PagamentoLocale true, so it runs
        /// through the widest branches of graficoTotale and ricaviTotaliEvento.
        /// </summary>
        public static OggettoEvento eventodiTest()
        {
            return new OggettoEvento
            {
                Artista = "Artista Demo",
                Descrizione = "Descrizione dell’Evento di debug 🤪",
                DescrizioneTavolo = "Questo è un tavolo di prova",
                EventoTop = "Nazionale",
                FineEvento = 1530418500,
                ImmagineCopertina = "https://firebasestorage.googleapis.com/v0/b/demo-bucket.example/o/Locali%2FD66125E5-DA70-4F58-B982-9FCC0F056B69%2FCopertina%2FCopertina.jpg?alt=media&token=YOUR_STORAGE_TOKEN",
                InizioEvento = 1513034100,
                Locale = "D66125E5-DA70-4F58-B982-9FCC0F056B69",
                NomeEvento = "Big Event",
                NumeroPrevendite = 300,
                NumeroTavoli = 300,
                PagamentoLocale = true,
                Prezzo = 999,
                PrezzoTavolo = 1000,
                Restrizioni = false,
                Saldato = false,
                Tipo = "Lista+Prevendita+Tavolo",
                nHangover = 0,
                nLista = 0,
                nPartecipanti = 0,
                nPrevendita = 38,
                nTavoli = 0,
                nTavoliPrenotati = 5
            };
        }
    }
}
