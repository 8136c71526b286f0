namespace ZenvoNo.Mobile.Views {
    using Xamarin.Forms;
    
    
    public partial class RtsPage : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class qr {
            internal sealed class qs {
                internal object[] parentValues;
                internal RtsPage root;
                
                public qs() {
                }
                
                internal object LoadDataTemplate() {
                    var __root = new global::Xamarin.Forms.ViewCell();
                    var __parent0 = new global::Xamarin.Forms.Label();
                    var __parent1 = new global::Xamarin.Forms.MultiBinding();
                    __parent0.Margin = new global::Xamarin.Forms.Thickness(((double)(0)));
                    __parent0.Padding = new global::Xamarin.Forms.Thickness(((double)(0)));
                    __parent0.TextColor = global::Xamarin.Forms.Color.Red;
                    __parent1.StringFormat = "- {0} {1}";
                    var __parent1_0 = new global::Xamarin.Forms.Binding("CurrencyCode");
                    __parent1.Bindings.Add(__parent1_0);
                    var __parent1_1 = new global::Xamarin.Forms.Binding("FormattedAmount");
                    __parent1.Bindings.Add(__parent1_1);
                    __parent0.SetBinding(global::Xamarin.Forms.Label.TextProperty, __parent1);
                    __root.View = __parent0;
                    return __root;
                }
            }
            internal sealed class qt {
                internal object[] parentValues;
                internal RtsPage root;
                
                public qt() {
                }
                
                internal object LoadDataTemplate() {
                    var __root = new global::Xamarin.Forms.ViewCell();
                    var __parent0 = new global::Xamarin.Forms.Label();
                    var __parent1 = new global::Xamarin.Forms.MultiBinding();
                    __parent0.Margin = new global::Xamarin.Forms.Thickness(((double)(0)));
                    __parent0.Padding = new global::Xamarin.Forms.Thickness(((double)(0)));
                    __parent0.TextColor = global::Xamarin.Forms.Color.Blue;
                    __parent1.StringFormat = "- {0} {1}";
                    var __parent1_0 = new global::Xamarin.Forms.Binding("CurrencyCode");
                    __parent1.Bindings.Add(__parent1_0);
                    var __parent1_1 = new global::Xamarin.Forms.Binding("FormattedAmount");
                    __parent1.Bindings.Add(__parent1_1);
                    __parent0.SetBinding(global::Xamarin.Forms.Label.TextProperty, __parent1);
                    __root.View = __parent0;
                    return __root;
                }
            }
        }
    }
}
