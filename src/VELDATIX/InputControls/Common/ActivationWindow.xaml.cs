using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design;

namespace VELDATIX.InputControls.Common {
    [ToolboxBrowsable(false)]
    public partial class ActivationWindow : Window {
        #region CTor

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationWindow"/> class.
        /// </summary>
        internal ActivationWindow() {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="message">The message.</param>
        internal void ShowMessage(string message) {
            MessageText.Text = message;
            // ShowDialog blocks until the window closes, so the caller's post-dialog expiry check
            // sees the outcome of activation.
            this.ShowDialog();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the Click event of the DONE_BUTTON control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void DONE_BUTTON_Click(object sender, RoutedEventArgs e) {

            // An invalid key keeps the window open so the user can retry; only a valid key closes
            // it.
            bool isValidKey = LicenseValidator.TryActivate(LicenceKeyBox.Text);

            if (!isValidKey) {
                MessageBox.Show("You have entered an invalid Key!");
                return;
            }

            Close();
        }


        /// <summary>
        /// Handles the Click event of the CANCEL_BUTTON control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CANCEL_BUTTON_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the EnterKey_Button control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void EnterKey_Button_Click(object sender, RoutedEventArgs e) {
            // The key box stays hidden until requested; Cancel closes the window without any
            // activation attempt.
            ButtonPanel.Visibility = Visibility.Visible;
        }
        #endregion
    }
}
