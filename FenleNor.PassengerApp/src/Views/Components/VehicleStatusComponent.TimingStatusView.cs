/*
 * Builds the compact vehicle timing indicator: a horizontal row with an icon, a minutes label and
 * a status word, all driven by the Status and Minutes values of the current vehicle's timing
 * status. CreateTimingStatusView sets the row's binding context once, and the three children
 * inherit it, so each of their triggers and bindings resolves against that timing-status object.
 * Colors and the icon converter come from application-wide resources through GetResource. A Status
 * value that matches no trigger leaves the defaults in place: no icon, no text, the minutes label
 * hidden and the style's normal text color.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Dralenix.App.Resources;

namespace FenleNor.PassengerApp.Views.Components
{
    public partial class VehicleStatusComponent : Grid
    {
        /// <summary>
        /// Reads only the application-level resource dictionary, so keys defined on a page or on
        /// this grid are not found here; it runs once per trigger setter while the view is built.
        /// </summary>
        private static object GetResource(string key) => Application.Current.Resources[key];

        private StackLayout CreateTimingStatusView()
        {
            #region Resources

            // The Style is added without a key, which makes it implicit for every Label inside
            // this layout. Both text labels therefore share the status color: OnTime and Early use
            // the success color, Late the danger color, and NotAvailable gets no trigger, so it
            // keeps the default color.
            var layout = new StackLayout
            {
                Resources = new ResourceDictionary
                {
                    new Style(typeof(Label))
                    {
                        Triggers =
                        {
                            new DataTrigger(typeof(Label))
                            {
                                Binding = new Binding("Status"),
                                Value = "OnTime",
                                Setters =
                                {
                                    new Setter
                                    {
                                        Property = Label.TextColorProperty,
                                        Value = GetResource("ColorSuccess")
                                    }
                                }
                            },
                            new DataTrigger(typeof(Label))
                            {
                                Binding = new Binding("Status"),
                                Value = "Late",
                                Setters =
                                {
                                    new Setter
                                    {
                                        Property = Label.TextColorProperty,
                                        Value = GetResource("ColorDanger")
                                    }
                                }
                            },
                            new DataTrigger(typeof(Label))
                            {
                                Binding = new Binding("Status"),
                                Value = "Early",
                                Setters =
                                {
                                    new Setter
                                    {
                                        Property = Label.TextColorProperty,
                                        Value = GetResource("ColorSuccess")
                                    }
                                }
                            }
                        }
                    }
                },
                Orientation = StackOrientation.Horizontal,
                Spacing = 3.0
            };

            // The whole row binds to Vehicle.TimingStatus on the element named CurrentPage, so the
            // nested "Status" and "Minutes" paths below are relative to that object, not to this
            // component's own context.
            layout.SetBinding(BindingContextProperty, new Binding("Vehicle.TimingStatus", source: FindByName("CurrentPage")));
            
            #endregion

            #region Icon

            // The image has no default Source, so a status outside the four handled values shows
            // an empty 16×16 box.
            var icon = new Image
			{
                WidthRequest = 16,
                HeightRequest = 16,
                Triggers =
                {
                    
                    new DataTrigger(typeof(Image))
					{
						Binding = new Binding("Status"),
                        Value = "NotAvailable",
                        Setters ={
                                    new Setter
                                    {
                                        // The binding's source is the literal string and the path
                                        // "." passes that string itself to FontAwesomeConverter,
                                        // with the resource color as the converter parameter; the
                                        // converter turns the pair into the image. OnTime and
                                        // Early both use the same check glyph with the success
                                        // color.
                                        Property = Image.SourceProperty,
                                        Value = new Binding(".", converter: (IValueConverter)GetResource("FontAwesomeConverter"), converterParameter: GetResource("ColorGrey"), source: "fas, ban")
                                    }
                        
                        }   
				    },
                    new DataTrigger(typeof(Image))
					{
						Binding = new Binding("Status"),
						Value = "OnTime",
                        Setters ={
                                    new Setter
                                    {
                                        Property = Image.SourceProperty,
                                        Value = new Binding(".", converter: (IValueConverter)GetResource("FontAwesomeConverter"), converterParameter: GetResource("ColorSuccess"), source: "fas, check")
                                    }
                        
                        }   
				    },
                    new DataTrigger(typeof(Image))
					{
						Binding = new Binding("Status"),
						Value = "Late",
                        Setters ={
                                    new Setter
                                    {
                                        Property = Image.SourceProperty,
                                        Value = new Binding(".", converter: (IValueConverter)GetResource("FontAwesomeConverter"), converterParameter: GetResource("ColorDanger"), source: "fas, exclamation-triangle")
                                    }
                        }   
				    },
                    new DataTrigger(typeof(Image))
					{
						Binding = new Binding("Status"),
						Value = "Early",
                        Setters ={
                                    new Setter
                                    {
                                        Property = Image.SourceProperty,
                                        Value = new Binding(".", converter: (IValueConverter)GetResource("FontAwesomeConverter"), converterParameter: GetResource("ColorSuccess"), source: "fas, check")
                                    }
                        }   
				    },
                }
            };

            // Hidden by default and shown only for Late. Because an invisible child takes no space
            // in the StackLayout, the row for other statuses is just the icon and the status word.
            var statusMins = new Label() //Status Minutes (text)
            {
                LineBreakMode = LineBreakMode.NoWrap,
                StyleClass = new List<string> { "Small" },
                IsVisible = false,
                VerticalTextAlignment = TextAlignment.Center,
                Triggers =
                {
                    new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("Status"),
						Value = "Late",
						Setters = {
                            new Setter
                            {
                                // The type converter turns the string "True" into the boolean the
                                // IsVisible property needs.
                                Property = IsVisibleProperty, Value = new VisibilityConverter().ConvertFromInvariantString("True")
                            }
						}
                    },
                    new MultiTrigger(typeof(Label))
                    {
						Conditions = {
							new BindingCondition {
								// Both conditions must hold: for a single late minute the text
								// binding switches to the AppResources.MinsStringFormat format
								// instead of the plain one.
								Binding = new Binding("Minutes"),
								Value = "1",
							},
							new BindingCondition {
								Binding = new Binding("Status"),
								Value = "Late"
							}
						},
						Setters = {
                            new Setter
                            {
                                Property = Label.TextProperty, Value = new Binding("Minutes", stringFormat: AppResources.MinsStringFormat)
                            },
							new Setter
                            {
								Property = Label.IsVisibleProperty, Value = new VisibilityConverter().ConvertFromInvariantString("True")
							}
						}
					}
                }
            };

            // The default text binding: with Minutes = 5 and Status = Late, the label shows "5
            // mins", and the row reads icon, "5 mins", "late", all in the danger color.
            statusMins.SetBinding(Label.TextProperty, new Binding("Minutes", stringFormat: "{0} mins"));

            // The status word has no default text; each known Status sets its own literal, and
            // Early is worded the same as OnTime.
            var trackingText1 = new Label() //Tracking text 1
            {
                StyleClass = new List<string> { "Small" },
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalTextAlignment = TextAlignment.Center,
                Triggers =
                {
                    new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("Status"),
						Value = "NotAvailable",
						Setters = {
                            new Setter
                            {
                                Property = Label.TextProperty, Value = "Unavailable"
                            }
						}
                    },
                    new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("Status"),
						Value = "OnTime",
						Setters = {
                            new Setter
                            {
                                Property = Label.TextProperty, Value = "On time"
                            }
						}
                    },
                    new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("Status"),
						Value = "Late",
						Setters = {
                            new Setter
                            {
                                // Lowercase because it follows the minutes label on the same row,
                                // as in "5 mins late".
                                Property = Label.TextProperty, Value = "late"
                            }
						}
                    },
                    new DataTrigger(typeof(Label))
                    {
                        Binding = new Binding("Status"),
						Value = "Early",
						Setters = {
                            new Setter
                            {
                                Property = Label.TextProperty, Value = "On time"
                            }
						}
                    }
                }
            };

            #endregion

            // The order of adding sets the left-to-right order: icon, minutes, status word, spaced
            // 3 units apart.
            layout.Children.Add(icon);
            layout.Children.Add(statusMins);
            layout.Children.Add(trackingText1);

            return layout;
        }
    }
}
