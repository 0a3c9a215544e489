/*
 * Shows memberships from a MembershipViewModel and, on a button tap, pushes a popup built from
 * that button's CommandParameter text with a scale animation.
 */
using Rg.Plugins.Popup.Pages;
using System;
using GMA.Convertors;
using GMA.Helpers;
using GMA.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GMA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Memberships : ContentPage
    {
        public Memberships()
        {
            InitializeComponent();
            BindingContext = new MembershipViewModel();
        }

   
        /// <summary>
        /// Async void because it is an event handler, so exceptions from PushAsync are not returned
        /// to the caller.
        /// </summary>
        async void ShowQrCode(object sender, EventArgs e)
        {
  
            // Only works when the sender is a Button with a non-null CommandParameter; otherwise
            // the cast or ToString throws.
            PopUp popUp = new PopUp(((Button)sender).CommandParameter.ToString(), false,false,0);
           
            Rg.Plugins.Popup.Animations.ScaleAnimation animation = new Rg.Plugins.Popup.Animations.ScaleAnimation
            {
                PositionIn = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Top,
                PositionOut = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Center
            };
          
            // Set before pushing so the popup opens with this animation.
            popUp.Animation = animation;
            await Rg.Plugins.Popup.Services.PopupNavigation.PushAsync(popUp, true);
        }
       
    }
}
