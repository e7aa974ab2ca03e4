/*
 * Builds the owner's side menu. The constructor fills a list of MasterPageItem entries, shows it
 * in the XAML list and stores it in the static listaMenu, then subscribes to the owner's
 * "Messaggi" node in Firebase. Changes on that node flag the entry at index 4 with NuovaNotifica,
 * and voce_menu_selezionata clears the flag again. Both paths rebind the list on the main thread.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Transformations;
using FFImageLoading.Forms;
using Xamarin.Forms.Maps;
using SelnoNix.Proprietario.Statistiche;
using Newtonsoft.Json.Linq;
using Firebase.Database.Query;
using System.Collections.Specialized;
using FFImageLoading.Work;
using SelnoNix.Oggetti;
using Firebase.Database;
using SelnoNix.Firebase;
/*
    Menu laterale proprietario
     */
namespace SelnoNix.Proprietario.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        public ListView ListView { get { return listView; } }
        /// <summary>
        /// Static, so it holds the list of the most recently built page. Entries are reached by
        /// position, so index 4 must stay the "Messaggi" entry.
        /// </summary>
        public static List<MasterPageItem> listaMenu;
        /// <summary>
        /// Read inside the Firebase handler and set false once the subscription call returns
        /// without throwing; events handled while it is still true are ignored.
        /// </summary>
        public static bool PrimaVolta = true;
        public CachedImage img_from_xaml;
        public string ImmagineProfilo { get; set; }

        public MasterPage(OggettoProprietario proprietario)
        {
            InitializeComponent();
            img_from_xaml = immagineProfilo;
            var masterPageItems = new List<MasterPageItem>();
            // System.Uri throws on a null or relative string, which would abort the constructor
            // before any menu entry is added.
            immagineProfilo.Source = ImageSource.FromUri(new System.Uri(proprietario.ImmagineProfilo));

            Title = "A";
            Icon = "menu";
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Eventi",
                IconSource = "Eventi.png",
                TargetType = typeof(Eventi.EventView)
            });


            masterPageItems.Add(new MasterPageItem
            {
                Title = "Locali",
                IconSource = "Locale_icon.png",
                TargetType = typeof(Locali.LocaliView)

            });


            masterPageItems.Add(new MasterPageItem
            {
                Title = "Statistiche",
                IconSource = "Stats.png",
                TargetType = typeof(Statistiche.StatisticheLocali)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Ricevute",
                IconSource = "Scrivania.png",
                TargetType = typeof(Ricevuta.ListaRicevuta)
            });
            // notifica
            MasterPageItem item = new MasterPageItem
            {
                Title = "Messaggi",
                IconSource = "Chat.png",
                TargetType = typeof(Ricevuta.Ricevuta)
            };
            masterPageItems.Add(item);

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Scanner",
                IconSource = "Qr_icon_menu.png",
                TargetType = typeof(Scanner.PaginaScanner)
            });

            // Logout leaves TargetType null, unlike every other entry.
            masterPageItems.Add
            (
                new MasterPageItem
                {
                    Title = "Logout",
                    IconSource = "Loogut.png"

                }
            );

            listaMenu = masterPageItems;
            listView.ItemsSource = masterPageItems;


            try
                     {
                         // Add, move, replace and reset events mark the message entry; remove
                         // events do not. An exception while subscribing is swallowed, leaving the
                         // menu without message flags and PrimaVolta unchanged.
                         FunzioniFirebase.client.Child("Messaggi").Child(proprietario.ID).AsObservable<JObject>()
                             .AsObservableCollection().CollectionChanged += (sender, e) =>
                             {
                                 if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Move || e.Action == NotifyCollectionChangedAction.Replace || e.Action == NotifyCollectionChangedAction.Reset)
                                 {

                                 if (!PrimaVolta)
                                 { 
                                 Device.BeginInvokeOnMainThread(() =>
                                 {
                                     // Clearing and reassigning ItemsSource makes the ListView
                                     // redraw its rows. MasterPageItem raises no property change
                                     // notifications, so the new flag would not show otherwise.
                                     listView.ItemsSource = null;
                                     masterPageItems[4].NuovaNotifica = true;
                                     listView.ItemsSource = masterPageItems;

                                 });
                               }
                               }
                             };
                         PrimaVolta = false;
                     }
                     catch (Exception)
                     {

                     }
        }


        /// <summary>
        /// Clears the flag on the static listaMenu only when both arguments are non-null, and
        /// rebinds on the main thread like the Firebase handler.
        /// </summary>
        public void voce_menu_selezionata(object source, EventArgs e)
        {
            if (source != null && e != null)
            {
                Device.BeginInvokeOnMainThread(() =>
            {
            
                listView.ItemsSource = null;
                listaMenu[4].NuovaNotifica = false;
                listView.ItemsSource = listaMenu;

             });
            }
        }

    }


    public class MasterPageItem
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public Type TargetType { get; set; }

        /// <summary>
        /// Set true by the Firebase handler and reset to false by voce_menu_selezionata.
        /// </summary>
        public bool NuovaNotifica { get; set; }
    }
}
