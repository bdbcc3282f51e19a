/*
 * Backs a dialog where a user picks a subject and types a suggestion, and it also carries an
 * upgrade-package flow. GetProductPackages fetches packages for the stored token, fills Products,
 * flags the first one and runs SelectProduct on it. SelectProduct copies that package's features
 * into Features and clears the flag on the rest. OpenSubscribeLink then opens the upgrade page for
 * whichever package is flagged. Each settable property raises change notification so the bound
 * view refreshes, and ShowDialogRecents builds a separate dialog on the UI thread.
 */
using DalriRen.Common;
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IDataFetcher;
using DalriRen.Common.Interfaces.ILocalData;
using DalriRen.Common.Interfaces.IViewModels;
using DalriRen.Common.Interfaces.IViews;
using DalriRen.Common.Models;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;
using System;

namespace DalriRen.ViewModel
{
    public class AddFeedBackViewModel : DialogViewModel, IAddFeedBackViewModel
    {
        private Subject _selectedSubject;
        /// <summary>
        /// This public field also backs Subjects, and assigning it directly replaces the list
        /// without raising the change notification that the Subjects setter raises.
        /// </summary>
        public ObservableCollection<Subject> _subjects = new ObservableCollection<Subject>();
        private string _suggestionText;
        private string pageHeading;
        private ObservableCollection<ProductPackages> products;
        private ObservableCollection<ProductFeatures> features;

        public AddFeedBackViewModel(IAddFeedbackView view,
            IMainViewModel mainViewModel)
            : base(view, mainViewModel)
        {
            // Each assignment goes through its setter, so the view is notified. No subject is
            // chosen, and SuggestionText starts as the literal text "Suggestion".
            PageHeading = "Add Suggestion";
            SelectedSubject = null;
            SuggestionText = "Suggestion";
        }

        public bool ShowDialogRecents(string header, string body, KeyValuePair<string, ICommand>? button1 = null, KeyValuePair<string, ICommand>? button2 = null, bool selfClose = false)
        {
            // This starts false, and only the UI-thread delegate sets it from
            // dialog.Show(selfClose). The method returns whatever it holds once ExecuteOnUIThread
            // returns.
            bool result = false;
            ExecuteOnUIThread(() =>
            {
                var dialog = IoC.Get<IDialogViewModel>();
                // Header, body and the two nullable buttons are copied onto the dialog unchanged
                // before Show is called.
                dialog.Header = header;
                dialog.Body = body;
                dialog.Button1 = button1;
                dialog.Button2 = button2;
                result = dialog.Show(selfClose);
            });

            return result;
        }

        public ObservableCollection<Subject> Subjects
        {
            get { return _subjects; }
            set
            {
                _subjects = value;
                OnPropertyChanged(nameof(Subjects));
            }
        }

        public Subject SelectedSubject
        {
            get { return _selectedSubject; }
            set
            {
                _selectedSubject = value;
                OnPropertyChanged(nameof(SelectedSubject));
            }
        }

        public string SuggestionText
        {
            get { return _suggestionText; }
            set
            {
                _suggestionText = value;
                OnPropertyChanged(nameof(SuggestionText));
            }
        }
        public string UpgradeUrl { get; set; }
        public AvailableFeatures AvailableFeatures { get; set; }

        public ICommand OpenUpgradeUrl
        {
            get
            {
                // A new command is built on each read, and it launches whatever UpgradeUrl holds
                // when it runs, not when the command was fetched.
                return new RelayCommand(() =>
                {
                    ProcessHelper.Launch(UpgradeUrl);
                });
            }
        }

        public string PageHeading
        {
            get
            { return pageHeading; }
            set
            {
                pageHeading = value;
                OnPropertyChanged(nameof(PageHeading));
            }
        }

        public ObservableCollection<ProductPackages> Products
        {
            get
            {
                return products;
            }
            set
            {
                products = value;
                OnPropertyChanged(nameof(Products));
            }
        }

        public ObservableCollection<ProductFeatures> Features
        {
            get
            { return features; }
            set
            {
                features = value;
                OnPropertyChanged(nameof(Features));
            }
        }

        public async Task GetProductPackages()
        {

            // The loader stays up across the server call. Both exits hide it, and the empty-list
            // return does so itself because it skips the final HideLoader.
            ShowLoader();
            var token = IoC.Get<ILocalUserData>().GetToken();
            var myOffer = await IoC.Get<IServersFetcher>().GetProductsPackage(token.ToString());

            // A null response and a response with Status false both take the else branch. The
            // message falls back to fixed text when the response or its Message is null.
            if (myOffer?.Status == true)
            {
                if (myOffer.Data.Count == 0)
                {
                    ShowDialog("Upgraded already!", "There is not any package, You are already in our upgraded package");
                    HideLoader();
                    return;
                }
                // A fresh collection is assigned first so the setter notifies once, and then the
                // packages are added in the order the server returned them.
                Products = new ObservableCollection<ProductPackages>();
                foreach (var product in myOffer?.Data)
                {
                    Products.Add(product);
                }

                // Index 0 exists here because the Count check above returns on zero. With packages
                // A, B and C, A is flagged, and SelectProduct then loads A's features and clears
                // the flags on B and C.
                Products[0].IsSelected = true;

                SelectProduct.Execute(Products[0]);



            }
            else
            {
                ShowDialog("Failed", myOffer?.Message ?? "Something went wrong. Please try again later.");
            }
            HideLoader();
        }

        public virtual ICommand SelectProduct
        {
            get
            {
                // Loads the chosen package's features first, then walks Products so that only
                // entries equal to selectedProduct under == keep IsSelected true. Products must be
                // filled before this runs.
                return new RelayCommand<ProductPackages>((ProductPackages selectedProduct) =>
                {
                    SetProductFeatures(selectedProduct);

                    foreach (ProductPackages product in Products)
                    {
                        if (product == selectedProduct)
                            product.IsSelected = true;
                        else
                            product.IsSelected = false;
                    }
                    // Raised for the whole collection after the flags change, so bindings that
                    // read IsSelected through Products are evaluated again.
                    OnPropertyChanged(nameof(Products));
                });
            }
        }

        public virtual ICommand OpenSubscribeLink
        {
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        // Only the first flagged package is opened: its uuid is appended to the
                        // upgrade page path, and the loop stops there.
                        foreach (ProductPackages product in Products)
                        {
                            if (product.IsSelected == true)
                            {
                                ProcessHelper.Launch("https://account.vpnvendor.example/upgrade-subscription/" + product.uuid);
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception while walking Products or launching the page becomes this
                        // generic failure dialog.
                        ShowDialog("Failed", "Something went wrong. Please try again later.");
                    }
                    finally
                    {
                        // HideLoader runs on every path, including success.
                        HideLoader();
                    }

                });
            }
        }
        public void SetProductFeatures(ProductPackages product)
        {
            // Replaced rather than cleared, so the Features setter notifies the view and the
            // previous list object is left as it was.
            Features = new ObservableCollection<ProductFeatures>();
            foreach (var feature in product.features)
            {
                Features.Add(feature);
            }
        }

        public void CloseForms()
        {
           
            // Close runs before HideLoader.
            Close();
            HideLoader();
        }

        public ICommand CloseForm
        {
            get
            {
                return new RelayCommand(() =>
                {
                    
                });

            }

        }

    }
}
