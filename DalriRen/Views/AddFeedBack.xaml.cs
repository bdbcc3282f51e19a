/*
 * Runs the feedback window: once loaded, it shows a spinning overlay, waits one second, fetches
 * the subject list with the stored token, and fills the view model's Subjects. Submit posts the
 * selected subject id and suggestion text, then shows a result dialog. On success it clears both
 * fields. Focus handlers swap placeholder text in and out of the text boxes. Each start of the
 * loader creates a new storyboard, kept in one field, and each stop halts the stored one.
 * ShowDialog can also schedule the window to close itself after three seconds.
 */
using DalriRen.Common.Helpers;
using DalriRen.Common.Interfaces.IViews;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading.Tasks;



namespace DalriRen.Views
{
    public partial class AddFeedBack : BaseWindow, IAddFeedbackView
    {
        /// <summary>
        /// Starts true so the first focus of the rich text box clears its initial content.
        /// LostFocus sets it back to true when it puts the gray placeholder in again.
        /// </summary>
        private bool _isPlaceholderActive = true;
        /// <summary>
        /// Both start as empty delegates, so invoking them without a subscriber needs no null
        /// check.
        /// </summary>
        public Action OnShowLoader { get; set; } = delegate { };
        public Action OnHideLoader { get; set; } = delegate { };

        public AddFeedBack()
        {
            InitializeComponent();
            // The load runs on Loaded rather than here, so the named elements of the loader
            // overlay exist when it starts.
            this.Loaded += AddFeedBack_Loaded;
        }

        /// <summary>
        /// Stays null until the first StartLoaderAnimation call, which is why StopLoaderAnimation
        /// uses the null-conditional operator.
        /// </summary>
        private Storyboard loaderStoryboard;
        /// <summary>
        /// Nothing awaits this async void handler, so errors stop here and are shown; finally
        /// always hides the loader.
        /// </summary>
        private async void AddFeedBack_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // With any other DataContext, nothing is fetched and no loader is shown.
                if (DataContext is DalriRen.ViewModel.AddFeedBackViewModel vm)
                {
                    StartLoaderAnimation();

                    // Artificial delay for loader
                    await Task.Delay(1000); // 1 second delay

                    var token = IoC.Get<Common.Interfaces.ILocalData.ILocalUserData>().GetToken();


                    var result = await IoC.Get<DalriRen.Common.Interfaces.IDataFetcher.IServersFetcher>().GetSubjectSuggestionDropDown(token.ToString());
                    // A false status or a null subject list leaves the current Subjects unchanged
                    // and shows no dialog.
                    if (result?.Status == true && result.Data?.Subjects != null)
                    {
                        vm.Subjects = new System.Collections.ObjectModel.ObservableCollection<Common.Models.Subject>(result.Data.Subjects);
                        // Auto-select first subject if available
                        if (vm.Subjects.Count > 0 && vm.SelectedSubject == null)
                            vm.SelectedSubject = vm.Subjects[0];
                    }

                    // --- Hide loader when done ---
                    StopLoaderAnimation();
                }
            }
            catch (Exception ex)
            {
                StopLoaderAnimation();
                (DataContext as DalriRen.ViewModel.AddFeedBackViewModel)?.ShowDialogRecents("Error", "Something went wrong, please try again later.", new KeyValuePair<string, System.Windows.Input.ICommand>("OK", null));
            }
            finally
            {
                StopLoaderAnimation();
            }
        }


        /// <summary>
        /// The as cast gives null for a view that is not a BaseWindow, which clears Owner.
        /// </summary>
        public new void SetOwner(IView view)
        {
            this.Owner = view as BaseWindow;
        }

        public new bool? ShowDialog(bool selfClose = false)
        {
            // The timer is armed before base.ShowDialog because that call blocks until the window
            // closes.
            if (selfClose)
            {
                ApplySelfClose();
            }

            return base.ShowDialog();
        }

        public new void Close(bool result)
        {
            // WPF allows DialogResult to be set only on a window opened with ShowDialog. The value
            // becomes ShowDialog's return.
            DialogResult = result;
            base.Close();
        }

        private void ApplySelfClose()
        {
            TaskHelper.ExecuteAsync(async () =>
            {
                await Task.Delay(3000);

                try
                {
                    // The close is marshalled to the UI thread because the delay runs off it. Any
                    // exception from closing is discarded. The parameterless Close here is
                    // Window.Close, so DialogResult is not set.
                    Application.Current.Dispatcher.Invoke(() => { this.Close(); });
                }
                catch { }
            });
        }


        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // The placeholder is real Text, so it is spotted by matching the resource string.
            // Typed text equal to that string is cleared as well.
            if (txtSuggestion.Text == FindResource("feedback_suggestion").ToString())
            {
                txtSuggestion.Text = "";
                txtSuggestion.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#111"); // active
            }
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtSuggestion.Text))
            {
                // Because the placeholder is written into Text, any code reading Text after this
                // sees the resource string.
                txtSuggestion.Text = FindResource("feedback_suggestion").ToString();
                txtSuggestion.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#888"); // placeholder
            }
        }


        private void RichTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var rtb = sender as RichTextBox;
            // Only the flag decides whether to clear, not the current content.
            if (_isPlaceholderActive)
            {
                rtb.Document.Blocks.Clear();
                _isPlaceholderActive = false;
            }
        }

        private void RichTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var rtb = sender as RichTextBox;
            var textRange = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
            // Even an empty FlowDocument's range text holds paragraph line breaks, so it is
            // trimmed before the whitespace check.
            if (string.IsNullOrWhiteSpace(textRange.Text.Trim()))
            {
                rtb.Document.Blocks.Clear();
                // This placeholder is the literal "Suggestion" in gray, not the resource the
                // TextBox uses.
                rtb.Document.Blocks.Add(new Paragraph(new Run("Suggestion")) { Foreground = Brushes.Gray });
                _isPlaceholderActive = true;
            }
        }
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }


        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



        private async void Submit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (DataContext is DalriRen.ViewModel.AddFeedBackViewModel vm)
                {
                    StartLoaderAnimation();
                    // A null SelectedSubject throws here, which lands in the catch and shows the
                    // generic error.
                    var result = await IoC.Get<DalriRen.Common.Interfaces.IDataFetcher.IServersFetcher>()
                        .PostResponseofFeedback(vm.SelectedSubject.Id, vm.SuggestionText);

                    // This result uses lowercase status and message, unlike the load result's
                    // Status.
                    if (result?.status == true)
                    {
                        vm.ShowDialogRecents("Success", result?.message, new KeyValuePair<string, System.Windows.Input.ICommand>("OK", null));
                        // Clearing the selection means a later submit needs a new subject choice
                        // before it reaches the server.
                        vm.SelectedSubject = null; // Unset category after successful submission
                        vm.SuggestionText = string.Empty; // Clear suggestion text after successful submission
                    }
                    else
                    {
                        vm.ShowDialogRecents("Error", result?.message ?? "Something went wrong, please try again later.", new KeyValuePair<string, System.Windows.Input.ICommand>("OK", null));
                    }

                    StopLoaderAnimation();
                }
            }
            catch (Exception ex)
            {
                (DataContext as DalriRen.ViewModel.AddFeedBackViewModel)?.ShowDialogRecents("Error", "Something went wrong, please try again later.", new KeyValuePair<string, System.Windows.Input.ICommand>("OK", null));
            }
            finally
            {
                StopLoaderAnimation();
            }
        }

        private void StartLoaderAnimation()
        {
            LoaderOverlay.Visibility = Visibility.Visible;

            // One full turn, 0 to 360 degrees, per second, repeated without end on LoaderRotate's
            // Angle.
            var rotateAnimation = new System.Windows.Media.Animation.DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = new System.Windows.Duration(TimeSpan.FromSeconds(1)),
                RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever
            };
            loaderStoryboard = new System.Windows.Media.Animation.Storyboard();
            loaderStoryboard.Children.Add(rotateAnimation);
            System.Windows.Media.Animation.Storyboard.SetTarget(rotateAnimation, LoaderRotate);
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(rotateAnimation, new System.Windows.PropertyPath("Angle"));
            loaderStoryboard.Begin();
        }

        private void StopLoaderAnimation()
        {
            loaderStoryboard?.Stop();
            LoaderOverlay.Visibility = Visibility.Collapsed;
        }

        void IDialogView.Hide()
        {
            // Window.Hide makes the window invisible without closing it, so it can be shown again.
            this.Hide();
        }
    }
}
