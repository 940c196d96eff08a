/*
 * Shows one photo in bImg at three quarters of the screen height, above a strip of thumbnails in
 * slImage that takes the remaining quarter. Each thumbnail is wrapped in a PinchToZoomContainer.
 * Tapping a thumbnail swaps the large image's source to that thumbnail's URL. Every image is
 * loaded by URI with caching valid for five days.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using BralaVex.Model;

namespace BralaVex.View
{
    public partial class ImageFSView : ContentPage
    {
        public ImageFSView (Photo sPhoto, List<Photo> phoList)
        {
        	InitializeComponent ();
            double screenHeight=App.DisplayScreenHeight;
            
            bImg.HeightRequest = screenHeight * 0.75;
            bImg.Aspect = Aspect.AspectFit;
            // The trimmed src must be an absolute URI, or the Uri constructor throws and the page
            // cannot be built.
            bImg.Source = new UriImageSource
            {
                Uri = new Uri(sPhoto.src.Trim()),
                CachingEnabled = true,
                CacheValidity = new TimeSpan(5, 0, 0, 0)
            };
            slImage.HeightRequest = screenHeight * 0.25;
            // With a null list the strip stays empty and only the main photo is shown.
            if(phoList != null)
            {
                foreach (Photo p in phoList)
                {
                    // Photos without a src get no thumbnail.
                    if (p.src != null)
                    {
                        var thumbnail = new Image();
                        thumbnail.Source = new UriImageSource
                        {
                            Uri = new Uri(p.src.Trim()),
                            CachingEnabled = true,
                            CacheValidity = new TimeSpan(5, 0, 0, 0)
                        };
                        var tapGestureRecognizer = new TapGestureRecognizer();
                        // The lambda captures p, and each foreach pass has its own p, so each
                        // thumbnail shows its own photo.
                        tapGestureRecognizer.Tapped += (sender, e) =>
                        {
                            bImg.Source = new UriImageSource
                            {
                                Uri = new Uri(p.src.Trim()),
                                CachingEnabled = true,
                                CacheValidity = new TimeSpan(5, 0, 0, 0)
                            };
                        };
                        thumbnail.VerticalOptions = LayoutOptions.FillAndExpand;
                        thumbnail.GestureRecognizers.Add(tapGestureRecognizer);
                        var pinchContainer = new PinchToZoomContainer { Content = thumbnail };
                        slImage.Children.Add(pinchContainer);
                    }
                }
            }
        }
    }
}
