/*
 * Window for editing the shared ProgramData's stock list as comma-separated ticker text and
 * choosing its finance link type, changing that ProgramData in place and serializing it however
 * the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SideBar_v2._0
{
    /// <summary>
    /// Interaction logic for StockManager.xaml
    /// </summary>
    public partial class StockManager : Window
    {
        private ProgramData _programData;

        public StockManager(ProgramData programData)
        {
            InitializeComponent();
            _programData = programData;
            DataContext = _programData;

            // Each symbol gets a trailing comma, so stocks AAPL and MSFT show as "AAPL,MSFT,",
            // ready for another ticker to be typed.
            if (_programData.Stocks != null && _programData.Stocks.Count > 0)
            {
                foreach (Stock stock in _programData.Stocks)
                {
                    txtTickerSymbols.Text += stock.Symbol + ",";
                }
                txtTickerSymbols.CaretIndex = int.MaxValue;
            }
            cbxFinanceSite.ItemsSource = Enum.GetValues(typeof(FinanceLink));
            cbxFinanceSite.SelectedValue = _programData.FinanceLinkType;
        }

        private void btnStockManager_Click(object sender, RoutedEventArgs e)
        {
            // The list is rebuilt from the text, so symbols deleted from the box are dropped.
            _programData.Stocks.Clear();
            foreach (string symbol in txtTickerSymbols.Text.Split(','))
            {
                // Skips blank pieces, such as the empty one after a trailing comma.
                if (!string.IsNullOrWhiteSpace(symbol))
                {
                    _programData.Stocks.Add(new Stock { Symbol = symbol.Trim() });
                }
            }
            // Closing runs OnClosed, which saves.
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            _programData.Serialize();
            base.OnClosed(e);
        }

        private void cbxFinanceSite_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Turns the selected item back into a FinanceLink by parsing its name.
            _programData.FinanceLinkType = (FinanceLink)Enum.Parse(typeof(FinanceLink), e.AddedItems[0].ToString());
        }
    }
}
