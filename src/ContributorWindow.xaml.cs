using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace ASADedicatedManager
{
    /// <summary>
    /// Represents the window displaying the list of contributors.
    /// </summary>
    public partial class ContributorWindow : Window, IDisposable
    {
        /// <summary>
        /// Guards Dispose so clearing and unsubscribing run only once.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Initializes a new instance of the ContributorWindow class with default values (empty lists).
        /// </summary>
        public ContributorWindow()
        {
            // This constructor leaves both collections null, and the lists are not bound.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the ContributorWindow class with provided contributors lists.
        /// </summary>
        /// <param name="donateurs">Collection of financial contributors.</param>
        /// <param name="contributeursNonFinanciers">Collection of non-financial contributors.</param>
        public ContributorWindow(ObservableCollection<Contributor> donateurs, ObservableCollection<NonFinancialContributor> contributeursNonFinanciers)
        {
            InitializeComponent();
            ListeDesDonateurs = donateurs;
            ListeDesContributeursNonFinanciers = contributeursNonFinanciers;

            // Bind the ListViews to the collections.
            ListViewContributors.ItemsSource = ListeDesDonateurs;
            // The list views show the caller's own collections, so outside changes appear live.
            ListViewNonFinancialContributors.ItemsSource = ListeDesContributeursNonFinanciers;

            // Calculate and display the total donations.
            double total = ListeDesDonateurs.Sum(donateur => donateur.Amount);
            // The total is computed once here and does not follow later changes to the collection;
            // it is shown in euros with the current time in front.
            TotalDonationsTextBlock.Text = $"{DateTime.Now} Total donations : {total} €";

            // Set the DataContext to this window to enable data binding.
            DataContext = this;

            // Subscribe to the Closed event.
            Closed += ContributorWindow_Closed;
        }

        /// <summary>
        /// Gets or sets the collection of financial contributors.
        /// </summary>
        public ObservableCollection<Contributor> ListeDesDonateurs { get; set; }

        /// <summary>
        /// Gets or sets the collection of non-financial contributors.
        /// </summary>
        public ObservableCollection<NonFinancialContributor> ListeDesContributeursNonFinanciers { get; set; }

        #region IDisposable Implementation

        /// <summary>
        /// Releases all resources used by the ContributorWindow.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handles the Closed event to perform cleanup.
        /// </summary>
        private void ContributorWindow_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources. The collections are the caller's own, so they
                    // are only let go of, not cleared.
                    if (ListeDesDonateurs != null)
                    {
                        ListeDesDonateurs = null;
                    }

                    if (ListeDesContributeursNonFinanciers != null)
                    {
                        ListeDesContributeursNonFinanciers = null;
                    }

                    // Unsubscribe from events if any
                    Closed -= ContributorWindow_Closed;
                }

                // The flag is set even on the finalizer path, so no second pass runs.
                disposed = true;
            }
        }

        /// <summary>
        /// Finalizer to ensure resources are released if Dispose is not called.
        /// </summary>
        ~ContributorWindow()
        {
            // The finalizer path skips managed cleanup, because the collections may already be
            // finalized.
            Dispose(false);
        }
        #endregion

    }

    #region Supporting Classes

    /// <summary>
    /// Represents a financial contributor.
    /// </summary>
    public class Contributor
    {
        /// <summary>
        /// Initializes a new instance of the Contributor class.
        /// </summary>
        /// <param name="name">The name of the contributor.</param>
        /// <param name="amount">The amount contributed.</param>
        /// <param name="contributionDate">The date of contribution.</param>
        public Contributor(string name, double amount, DateTime contributionDate)
        {
            Name = name;
            Amount = amount;
            ContributionDate = contributionDate;
        }

        public string Name { get; set; }
        public double Amount { get; set; }
        public DateTime ContributionDate { get; set; }
    }

    /// <summary>
    /// Represents a non-financial contributor.
    /// </summary>
    public class NonFinancialContributor
    {
        /// <summary>
        /// Initializes a new instance of the NonFinancialContributor class.
        /// </summary>
        /// <param name="name">The name of the contributor.</param>
        /// <param name="contribution">The type of non-financial contribution.</param>
        /// <param name="contributionDate">The date of contribution.</param>
        public NonFinancialContributor(string name, string contribution, DateTime contributionDate)
        {
            Name = name;
            Contribution = contribution;
            ContributionDate = contributionDate;
        }

        public string Name { get; set; }
        public string Contribution { get; set; }
        public DateTime ContributionDate { get; set; }
    }
    #endregion
}
