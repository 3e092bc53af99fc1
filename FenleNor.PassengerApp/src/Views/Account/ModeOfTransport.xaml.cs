/*
 * A Xamarin.Forms page that serves as its own binding source, offering three fixed transport
 * choices (walk, cycle, other) with cycle preselected, plus a loading flag. The properties raise
 * no change notifications, so the XAML bindings only see values present when they are created.
 */
namespace FenleNor.PassengerApp.Views.Account {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ModeOfTransport : global::Xamarin.Forms.ContentPage {
        public ModeOfTransport() {
            // Binding to itself makes XAML binding paths resolve against this page's own
            // properties.
            this.BindingContext = this;
            this.IsLoading = false;
            this.Items = new System.Collections.Generic.List<FenleNor.PassengerApp.Views.Account.ModeOfTransport.Item> {
                new FenleNor.PassengerApp.Views.Account.ModeOfTransport.Item {
                    ImageType = "walk",
                    Name = "Walk"
                },
                new FenleNor.PassengerApp.Views.Account.ModeOfTransport.Item {
                    ImageType = "cycle",
                    Name = "Cycle",
                    IsSelected = true
                },
                new FenleNor.PassengerApp.Views.Account.ModeOfTransport.Item {
                    ImageType = "other",
                    Name = "Other"
                }
            };
            // Runs after Items and IsLoading are assigned, so bindings built while loading the
            // XAML read the filled list.
            InitializeComponent();
        }
        
        public bool IsLoading {
            get;
            set;
        }
        
        public System.Collections.Generic.List<FenleNor.PassengerApp.Views.Account.ModeOfTransport.Item> Items {
            get;
            set;
        }

        public class Item {
            public Item() {
                this.IsSelected = false;
            }

            public string ImageType {
                get;
                set;
            }

            public string Name {
                get;
                set;
            }

            /// <summary>
            /// The constructor defaults this to false, and only the cycle entry starts true;
            /// nothing here limits selection to one item.
            /// </summary>
            public bool IsSelected {
                get;
                set;
            }
        }
    }
}
