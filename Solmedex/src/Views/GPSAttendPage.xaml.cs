/*
 * An attendance page that compares the device position with a branch's stored centre and radius,
 * enabling the check-in button only while the user is inside it. On appearing, InitializeLocation
 * loads the branch into the shared field and subscribes Current_PositionChanged. Each position
 * update then recomputes the distance, recolours the status label and toggles the button.
 * Handle_Clicked does the same work on demand after requesting location permission, and also
 * starts listening. Handle_Clicked_1 and Handle_Clicked_2 post check-in (kind 0) and check-out
 * (kind 1) records after a confirmation. OnDisappearing detaches the handler and stops listening.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Services;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Solmedex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GPSAttendPage : ContentPage
    {
        /// <summary>
        /// Fetched by Settings.Branch_ID. It supplies Branch_Latitude, Branch_Longitude and
        /// Branch_Radius for every distance check, and it stays null until a load succeeds.
        /// </summary>
        private Pub_Branch branch = null;
        public GPSAttendPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The button is disabled on every appearance, so an earlier in-range state does not carry
        /// over before a new position arrives.
        /// </summary>
        protected override void OnAppearing()
        {
            btnCheckin.IsEnabled = false;
            btnCheckin.TextColor = Color.White;
            base.OnAppearing();

            InitializeLocation();
        }

        /// <summary>
        /// Detaches the handler and stops updates while the page is hidden. InitializeLocation
        /// attaches it again on the next appearance.
        /// </summary>
        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            CrossGeolocator.Current.PositionChanged -= Current_PositionChanged;
            await CrossGeolocator.Current.StopListeningAsync();
        }
        /// <summary>
        /// Checks support and whether the location service is on, loads the branch, then attaches
        /// the position handler. Any early return leaves the button disabled, and when the branch
        /// load fails the handler is not attached.
        /// </summary>
        private async void InitializeLocation()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                btnCheckin.IsEnabled = false;
                btnCheckin.TextColor = Color.White;
            });

            if (!CrossGeolocator.IsSupported)
            {
                await DisplayAlert("خطا", "سرویس مکان یاب پشتیبانی نمی شود", "تایید");
                return;
            }
            if (!CrossGeolocator.Current.IsGeolocationEnabled || !CrossGeolocator.Current.IsGeolocationAvailable)
            {
                await DisplayAlert("خطا", "سرویس مکان یاب خاموش است", "تایید");
                return;
            }
            try
            {
                branch = await new ApiBase().SelectBranchAsync(Settings.Branch_ID);
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
                return;
            }

            // The handler is attached only after the branch request has succeeded, because every
            // update reads branch's coordinates and radius.
            CrossGeolocator.Current.PositionChanged += Current_PositionChanged;
            if (!CrossGeolocator.Current.IsListening)
            {

                // Requests updates at least one second apart, with a minimum movement of 0.01
                // metres and no heading.
                await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(1), 0.01, includeHeading: false);
            }

        }
        /// <summary>
        /// Each update disables the button first, takes a fresh fix, recentres the map on it with a
        /// 0.1-mile radius, and re-enables the button only while the distance is within
        /// Branch_Radius. While listening is off it returns without touching the map.
        /// </summary>
        private async void Current_PositionChanged(object sender, PositionEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                btnCheckin.IsEnabled = false;
                btnCheckin.TextColor = Color.White;
            });
            if (!CrossGeolocator.Current.IsListening)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnCheckin.IsEnabled = false;
                });
                return;
            }
            // Asks for a fix accurate to about 10 metres.
            CrossGeolocator.Current.DesiredAccuracy = 10;
            var position = await CrossGeolocator.Current.GetPositionAsync();

            MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(
            new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude), Xamarin.Forms.Maps.Distance.FromMiles(.1)));
            MyMap.IsShowingUser = true;
            var areaK = branch.Branch_Radius;
            // The distance is compared directly with Branch_Radius, so both use the same unit. For
            // example, with radius 50 a distance of 32.456 counts as in range and is printed as
            // 32.46 by the "0.##" format. A distance of 75 is out of range and keeps the button
            // disabled.
            var distance = GlobalFunctions.GetDistance(branch.Branch_Latitude, branch.Branch_Longitude, position.Latitude, position.Longitude);
            lbllocationDesc.TextColor = distance <= areaK ? Color.Green : Color.Red;
            var msg = distance <= areaK ? "در محدوده هستید. " : "در محدوده نیستید. ";
            msg += "فاصله از مرکز: " + distance.ToString("0.##") + " متر";
            Device.BeginInvokeOnMainThread(() =>
            {
                lbllocationDesc.Text = msg;
            });

            // `distance <= areaK` treats a position exactly on the boundary as inside.
            if (distance <= areaK)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnCheckin.IsEnabled = true;
                    btnCheckin.TextColor = Color.White;
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    btnCheckin.IsEnabled = false;
                    btnCheckin.TextColor = Color.White;
                });
            }

        }

        /// <summary>
        /// Manual locate: makes sure location permission is granted, reloads the branch, takes one
        /// immediate fix and applies the same range rule as Current_PositionChanged. It then
        /// attaches the handler and starts listening, so later movement keeps updating the button.
        /// </summary>
        private async void Handle_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                btnCheckin.IsEnabled = false;
                btnCheckin.TextColor = Color.White;
            });
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    // The explanation alert appears only when the platform reports that a
                    // rationale should be shown. The request follows in either case.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await DisplayAlert("پیام مهم", "دسترسی به سرویس مکان یاب لازم است", "تایید");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Location });
                    // RequestPermissionsAsync returns a dictionary keyed by permission. The answer
                    // for Location replaces the earlier status.
                    status = results[Permission.Location];
                }

                // The same support and enabled checks as InitializeLocation run again here,
                // because the user may have switched the service on since the page appeared.
                if (status == PermissionStatus.Granted)
                {
                    if (!CrossGeolocator.IsSupported)
                    {
                        await DisplayAlert("خطا", "سرویس مکان یاب پشتیبانی نمی شود", "تایید");
                        return;
                    }
                    if (!CrossGeolocator.Current.IsGeolocationEnabled || !CrossGeolocator.Current.IsGeolocationAvailable)
                    {
                        await DisplayAlert("خطا", "سرویس مکان یاب خاموش است", "تایید");
                        return;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lbllocationDesc.Text = "درحال یافتن موقعیت شما...";
                    });
                    branch = await new ApiBase().SelectBranchAsync(Settings.Branch_ID);
                    CrossGeolocator.Current.DesiredAccuracy = 10;
                    var position = await CrossGeolocator.Current.GetPositionAsync();

                    MyMap.MoveToRegion(MapSpan.FromCenterAndRadius(
                    new Xamarin.Forms.Maps.Position(position.Latitude, position.Longitude), Xamarin.Forms.Maps.Distance.FromMiles(.1)));
                    MyMap.IsShowingUser = true;
                    var areaK = branch.Branch_Radius;
                    var distance = GlobalFunctions.GetDistance(branch.Branch_Latitude, branch.Branch_Longitude, position.Latitude, position.Longitude);
                    lbllocationDesc.TextColor = distance <= areaK ? Color.Green : Color.Red;
                    var msg = distance <= areaK ? "در محدوده هستید. " : "در محدوده نیستید. ";
                    msg += "فاصله از مرکز: " + distance.ToString("0.##") + " متر";
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lbllocationDesc.Text = msg;
                    });

                    if (distance <= areaK)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            btnCheckin.IsEnabled = true;
                            btnCheckin.TextColor = Color.White;
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            btnCheckin.IsEnabled = false;
                            btnCheckin.TextColor = Color.White;
                        });
                    }

                    CrossGeolocator.Current.PositionChanged += Current_PositionChanged;
                    if (!CrossGeolocator.Current.IsListening)
                    {
                        await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(1), 0.01, includeHeading: false);

                    }
                }
                else if (status != PermissionStatus.Unknown)
                {

                    MyMap.IsShowingUser = false;
                    lbllocationDesc.Text = "";
                    await DisplayAlert("خطا", "بدون دسترسی به سرویس مکان یاب شما کاری نمیشه کرد!", "تایید");
                }


            }
            catch (Exception ex)
            {
                // Any failure, such as the branch request or GetPositionAsync, replaces the label
                // with an error text and shows a short toast that includes the message.
                Device.BeginInvokeOnMainThread(() =>
                {
                    lbllocationDesc.Text = "متاسفانه خطایی رخ داده است";
                });

                DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است" + ex.Message);
            }


        }

        /// <summary>
        /// Check-in: after a yes answer it shows the loading overlay and posts an App_Attendance
        /// with Attendance_Kind 0 for the current customer and branch, stamped with local device
        /// time. Answering no returns before the overlay is shown.
        /// </summary>
        private async void Handle_Clicked_1(object sender, EventArgs e)
        {
            try
            {
                if (!await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر"))
                {
                    return;
                }
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());

                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiCustomer cusapi = new ApiCustomer();
                // long.Parse throws for a non-numeric Customer_ID or Branch_ID. The catch hides
                // the overlay and reports the error.
                App_Attendance attend = new App_Attendance()
                {
                    Attendance_Customer_Ref = long.Parse(Settings.Customer_ID),
                    Attendance_Branch_Ref = long.Parse(Settings.Branch_ID),
                    Attendance_Date = DateTime.Now,
                    Attendance_Kind = 0
                };
                HttpResponseMessage res = await cusapi.InsertAttendanceAsync(attend, Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (res.IsSuccessStatusCode)
                {
                    await DisplayAlert("پیام", "ورود شما با موفقیت ثبت شد", "تایید");

                }
                else
                {
                    // The error body has backslashes removed and surrounding quotes trimmed before
                    // it is shown.
                    string serresult = res.Content.ReadAsStringAsync().Result;
                    serresult = serresult.Replace(@"\", "").Trim(new Char[] { '"' });
                    await DisplayAlert("خطا", serresult, "تایید");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // A 401 found in the exception text opens the Login page. Other errors show a
                // generic short toast without the exception message.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());

                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        /// <summary>
        /// Check-out counterpart of Handle_Clicked_1. It posts Attendance_Kind 1 and shows a
        /// different success text, with identical error handling.
        /// </summary>
        private async void Handle_Clicked_2(object sender, EventArgs e)
        {
            try
            {
                if (!await DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر"))
                {
                    return;
                }
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());

                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                ApiCustomer cusapi = new ApiCustomer();
                App_Attendance attend = new App_Attendance()
                {
                    Attendance_Customer_Ref = long.Parse(Settings.Customer_ID),
                    Attendance_Branch_Ref = long.Parse(Settings.Branch_ID),
                    Attendance_Date = DateTime.Now,
                    Attendance_Kind = 1
                };
                HttpResponseMessage res = await cusapi.InsertAttendanceAsync(attend, Settings.AccessToken);
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (res.IsSuccessStatusCode)
                {
                    await DisplayAlert("پیام", "خروج شما با موفقیت ثبت شد", "تایید");

                }
                else
                {
                    string serresult = res.Content.ReadAsStringAsync().Result;
                    serresult = serresult.Replace(@"\", "").Trim(new Char[] { '"' });
                    await DisplayAlert("خطا", serresult, "تایید");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());

                }
                else
                {
                    DependencyService.Get<IMessage>().ShortTime("متاسفانه خطایی رخ داده است");
                }
            }
        }
    }
}
