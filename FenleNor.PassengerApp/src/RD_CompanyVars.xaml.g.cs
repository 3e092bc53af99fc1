using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

#pragma warning disable 1591

namespace __XamlGeneratedCode__ {
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("RD_CompanyVars.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class __Type69ec84e431de41c594c3fd8ca1e8a618 : global::Xamarin.Forms.ResourceDictionary {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        public __Type69ec84e431de41c594c3fd8ca1e8a618() {
            this.InitializeComponent();
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery{AssemblyName = typeof(__Type69ec84e431de41c594c3fd8ca1e8a618).GetTypeInfo().Assembly.GetName() , ResourcePath = "RD_CompanyVars.xaml", Instance = this})) {
                this.__InitComponentRuntime();
                return;
            }
            if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null) {
                this.__InitComponentRuntime();
                return;
            }
            global::Xamarin.Forms.Color __color1 = new global::Xamarin.Forms.Color(0D, 0.3333333432674408D, 0.7215686440467834D, 1D);
            global::Xamarin.Forms.Color __color2 = new global::Xamarin.Forms.Color(0D, 0.3333333432674408D, 0.7215686440467834D, 1D);
            global::Xamarin.Forms.Color __color3 = new global::Xamarin.Forms.Color(0D, 0.3333333432674408D, 0.7215686440467834D, 1D);
            global::Xamarin.Forms.Color __color4 = new global::Xamarin.Forms.Color(0.27450981736183167D, 0.8274509906768799D, 1D, 1D);
            string __s5 = "Choose your ride";
            string __s6 = "Transport options and departure times are based on your area.";
            global::__XamlGeneratedCode__.__Type69ec84e431de41c594c3fd8ca1e8a618 __RootDictionary = this;
            global::Xamarin.Forms.Internals.NameScope __namescope = new global::Xamarin.Forms.Internals.NameScope();
            __RootDictionary.Add("ColorDefault", __color1);
            __RootDictionary.Add("ColorPrimary", __color2);
            __RootDictionary.Add("ColorHome", __color3);
            __RootDictionary.Add("ColorHighlight", __color4);
            __RootDictionary.Add("StringRegionTitle", __s5);
            __RootDictionary.Add("StringRegionParagraph", __s6);
            global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(__RootDictionary, new global::System.Uri("RD_CompanyVars.xaml" + ";assembly=" + "IxveRa.Solutions", global::System.UriKind.RelativeOrAbsolute), 3, 2);
        }
        
        private void __InitComponentRuntime() {
            this.LoadFromXaml(typeof(__Type69ec84e431de41c594c3fd8ca1e8a618));
        }
    }
}
