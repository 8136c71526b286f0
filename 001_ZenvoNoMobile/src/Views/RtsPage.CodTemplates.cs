/*
 * Builds list cells for Cod amounts on the RTS page: each is a ViewCell holding a zero-margin,
 * zero-padding Label whose text comes from a MultiBinding over the item's CurrencyCode and
 * FormattedAmount. The two builders differ only in text color, red for CodTemplate and blue for
 * CodRefundTemplate. Each LoadDataTemplate call creates new objects, so every row gets its own
 * cell and label.
 */
namespace ZenvoNo.Mobile.Views {
    
    
    public partial class RtsPage : global::Microsoft.Maui.Controls.ContentPage {
        
        private sealed partial class TaskTemplate {
            internal sealed class CodTemplate {
                internal object[] parentValues;
                internal RtsPage root;
                
                public CodTemplate() {
                }
                
                internal object LoadDataTemplate() {
                    var __root = new global::Microsoft.Maui.Controls.ViewCell();
                    var __parent0 = new global::Microsoft.Maui.Controls.Label();
                    var __parent1 = new global::Microsoft.Maui.Controls.MultiBinding();
                    __parent0.Margin = new global::Microsoft.Maui.Thickness(((double)(0)));
                    __parent0.Padding = new global::Microsoft.Maui.Thickness(((double)(0)));
                    __parent0.TextColor = global::Microsoft.Maui.Graphics.Colors.Red;
                    // Example: CurrencyCode "USD" and FormattedAmount "12.50" give "- USD 12.50";
                    // the leading dash is literal text in the format.
                    __parent1.StringFormat = "- {0} {1}";
                    // Bindings fill the format slots in the order they are added, so CurrencyCode
                    // must be added first to land in {0}.
                    var __parent1_0 = new global::Microsoft.Maui.Controls.Binding("CurrencyCode");
                    __parent1.Bindings.Add(__parent1_0);
                    var __parent1_1 = new global::Microsoft.Maui.Controls.Binding("FormattedAmount");
                    __parent1.Bindings.Add(__parent1_1);
                    __parent0.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, __parent1);
                    // The label becomes the cell's content, and the cell is returned as object.
                    __root.View = __parent0;
                    return __root;
                }
            }
            internal sealed class CodRefundTemplate {
                internal object[] parentValues;
                internal RtsPage root;
                
                public CodRefundTemplate() {
                }
                
                internal object LoadDataTemplate() {
                    var __root = new global::Microsoft.Maui.Controls.ViewCell();
                    var __parent0 = new global::Microsoft.Maui.Controls.Label();
                    var __parent1 = new global::Microsoft.Maui.Controls.MultiBinding();
                    __parent0.Margin = new global::Microsoft.Maui.Thickness(((double)(0)));
                    __parent0.Padding = new global::Microsoft.Maui.Thickness(((double)(0)));
                    // Blue sets refund rows apart from the red rows of CodTemplate.
                    __parent0.TextColor = global::Microsoft.Maui.Graphics.Colors.Blue;
                    // The format and binding order match CodTemplate, so both kinds of row read
                    // the same apart from color.
                    __parent1.StringFormat = "- {0} {1}";
                    var __parent1_0 = new global::Microsoft.Maui.Controls.Binding("CurrencyCode");
                    __parent1.Bindings.Add(__parent1_0);
                    var __parent1_1 = new global::Microsoft.Maui.Controls.Binding("FormattedAmount");
                    __parent1.Bindings.Add(__parent1_1);
                    __parent0.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, __parent1);
                    __root.View = __parent0;
                    return __root;
                }
            }
        }
    }
}
