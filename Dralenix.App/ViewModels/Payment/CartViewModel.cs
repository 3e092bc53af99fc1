using System.Collections.ObjectModel;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace Dralenix.App.ViewModels.Payment
{
    /// <summary>
    /// The basket, as on the basket and review pages.
    /// </summary>
    public class CartViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private ObservableCollection<CartItemViewModel> _Items;
        private decimal _Total;
        private bool _HasItems;
        private bool _BasketEmpty;
        private string _WarningMessage;
        private CartPromoCode _PromoCode;
        private string _PromoCodeEntry;
        private bool _HasMultipleProductInOrder;

        public ObservableCollection<CartItemViewModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        public decimal Total
        {
            get => _Total;
            set
            {
                _Total = value;
                RaisePropertyChanged(() => Total);
            }
        }

        public bool HasItems
        {
            get => _HasItems;
            set
            {
                _HasItems = value;
                RaisePropertyChanged(() => HasItems);
            }
        }

        public bool BasketEmpty
        {
            get => _BasketEmpty;
            set
            {
                _BasketEmpty = value;
                RaisePropertyChanged(() => BasketEmpty);
            }
        }

        /// <summary>
        /// A warning from the server about the basket, e.g. an item no longer on sale.
        /// </summary>
        public string WarningMessage
        {
            get => _WarningMessage;
            set
            {
                _WarningMessage = value;
                RaisePropertyChanged(() => WarningMessage);
            }
        }

        /// <summary>
        /// The promo code applied to the basket, and the server's message about it.
        /// </summary>
        public CartPromoCode PromoCode
        {
            get => _PromoCode;
            set
            {
                _PromoCode = value;
                RaisePropertyChanged(() => PromoCode);
            }
        }

        /// <summary>
        /// The promo code the user typed.
        /// </summary>
        public string PromoCodeEntry
        {
            get => _PromoCodeEntry;
            set
            {
                _PromoCodeEntry = value;
                RaisePropertyChanged(() => PromoCodeEntry);
            }
        }

        /// <summary>
        /// True when an order line has more than one of a product.
        /// </summary>
        public bool HasMultipleProductInOrder
        {
            get => _HasMultipleProductInOrder;
            set
            {
                _HasMultipleProductInOrder = value;
                RaisePropertyChanged(() => HasMultipleProductInOrder);
            }
        }

        #endregion Data Context
    }

    /// <summary>
    /// A line of the basket.
    /// </summary>
    public class CartItemViewModel : ExtendedBindableObject
    {
        #region Data Context

        private int _Quantity;

        public int Id { get; set; }
        public string Image { get; set; }
        public string Name { get; set; }
        public decimal Total { get; set; }

        public int Quantity
        {
            get => _Quantity;
            set
            {
                _Quantity = value;
                RaisePropertyChanged(() => Quantity);
            }
        }

        #endregion Data Context

        public static CartItemViewModel Convert(CartDetail item)
        {
            return new CartItemViewModel
            {
                Id = item.Id,
                Image = item.Image,
                Name = item.Name,
                Total = item.Total,
                Quantity = item.Quantity
            };
        }
    }

    /// <summary>
    /// A hosted payment page: its address and whether it is loading.
    /// </summary>
    public class PaymentsViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private string _URL;

        public string URL
        {
            get => _URL;
            set
            {
                _URL = value;
                RaisePropertyChanged(() => URL);
            }
        }

        #endregion Data Context
    }
}
