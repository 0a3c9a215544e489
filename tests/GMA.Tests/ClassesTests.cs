/*
 * Drives the signed-in app through TestPhone commands against a fresh Server, covering the class
 * schedule, reservations, cancellations, personal trainings, paged lists and video players.
 * phone.Do returns the screen text that the assertions search, and server.State() is read as JSON
 * to confirm that a booking reached the server. Day and Rows build and parse screen text, while
 * Class and Holds look up classes and member ids in that state.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GMA.Views;
using Xamarin.Forms;
using Xunit;

namespace GMA.Tests
{
    public class ClassesTests
    {
        /// <summary>
        /// Gives today plus offset days as yyyy-MM-dd, the form that the date command takes and the
        /// DatePicker line shows.
        /// </summary>
        static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

        /// <summary>
        /// Searches every gym's classes. First throws InvalidOperationException for an unknown id,
        /// so the 999 case below never calls it.
        /// </summary>
        static JsonNode Class(Server server, int id) =>
            server.State()["gyms"].AsArray().SelectMany(g => g["classes"].AsArray()).First(c => (int)c["id"] == id);

        /// <summary>
        /// Member 1 is the account whose bookings these tests change.
        /// </summary>
        static bool Holds(JsonNode list, int member) => list.AsArray().Any(m => (int)m == member);

        /// <summary>
        /// A screen line such as "CalendarView: 15 rows" gives 15. If the list is missing from the
        /// screen, the group is empty and int.Parse throws FormatException.
        /// </summary>
        static int Rows(string screen, string list) => int.Parse(Regex.Match(screen, list + @": (\d+) row").Groups[1].Value);

        [Fact]
        public void J17_the_class_schedule_filters_reserves_cancels_and_opens_details_link_and_qr()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();
            phone.Do("tap SchedulersButton");

            Assert.Contains("Picker ResourcePicker: Toate sălile [Toate sălile | Gym Floor | Studio | Spinning Room | Online]", phone.Do("show"));
            phone.Do("pick ResourcePicker Studio");
            phone.Do("date DatePicker " + Day(3));
            // Joining a command's screen with a show lets Rows read the list after the change.
            // Studio, three days ahead at 19:00, should list only Pilates.
            var screen = phone.Do("time TimePicker 19:00") + phone.Do("show");
            Assert.Equal(1, Rows(screen, "CalendarView"));
            Assert.Contains("[1] Label: Pilates", screen);
            phone.Do("time TimePicker 06:00");
            Assert.Contains("[1] Label: Morning Yoga", phone.Do("show"));

            // The digit picks the row. The server then lists member 1 in class 111, so row 1 at
            // 06:00 is that class.
            Assert.Contains("[alert] Info: Rezervarea ta a fost confirmată.", phone.Do("tap Rezervă 1"));
            phone.Do("tap OK");
            Assert.True(Holds(Class(server, 111)["attendees"], 1));
            // The QR code opens as a popup, and back leaves it before the details alert is tried.
            Assert.Contains("[popup] PopUp", phone.Do("tap Cod QR 1") + phone.Do("show"));
            phone.Do("back");
            Assert.Contains("[alert] Detalii: ", phone.Do("tap Detalii 1"));
            phone.Do("tap Ok");
            // Cancelling needs the Da confirmation before the success alert appears and the server
            // removes the booking.
            Assert.Contains("[alert] Anulează rezervarea: Sigur vrei să anulezi această rezervare?", phone.Do("tap Anulează rezervarea 1"));
            Assert.Contains("Rezervarea ta a fost anulată.", phone.Do("tap Da"));
            phone.Do("tap OK");
            Assert.False(Holds(Class(server, 111)["attendees"], 1));

            phone.Do("pick ResourcePicker Online");
            // The date was set three days ahead above; after arrow_2.png the picker must show two
            // days ahead.
            Assert.Contains("DatePicker DatePicker: " + Day(2), phone.Do("tap arrow_2.png") + phone.Do("show"));
            Assert.Contains("[1] Label: Online Stretching - Online", phone.Do("tap arrow_1.png") + phone.Do("show"));
            phone.Do("date DatePicker " + Day(1));
            // A URL that the app opens shows as a [browser] line on the phone's console.
            Assert.Contains("[browser] https://zoom.example/j/81234567890?pwd=irontemple", phone.Do("tap Participă online 1"));
        }

        [Fact]
        public void J18_my_schedules_lists_bookings_cancels_one_and_opens_qr_and_personal_trainings()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();

            phone.Do("tap MySchedulesButton");
            var screen = phone.Do("show");
            Assert.Equal(4, Rows(screen, "CalendarView"));
            Assert.Contains("[2] Label: Morning Yoga", screen);
            Assert.Contains("[popup] PopUp", phone.Do("tap Cod QR 2") + phone.Do("show"));
            phone.Do("back");
            phone.Do("tap Anulează rezervarea 2");
            Assert.Contains("Rezervarea ta a fost anulată.", phone.Do("tap Da"));
            phone.Do("tap OK");
            Assert.Equal(3, Rows(phone.Do("show"), "CalendarView"));
            // Cancelling row 2 drops a row and takes member 1 off class 108, so row 2 was that
            // booking.
            Assert.False(Holds(Class(server, 108)["attendees"], 1));
            Assert.Contains("[page] PersonalTrainings", phone.Do("tap Antrenamente personale"));
        }

        [Fact]
        public void J19_personal_trainings_lists_pt_schedules_and_opens_the_online_link()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();
            phone.Do("tap MySchedulesButton");

            phone.Do("tap Antrenamente personale");
            var screen = phone.Do("show");
            Assert.Equal(3, Rows(screen, "CalendarView"));
            Assert.Contains("[2] Label: Online coaching - Online", screen);
            Assert.Contains("[browser] https://zoom.example/j/82222333444?pwd=pt", phone.Do("tap Participă online 2"));
        }

        [Fact]
        public void J20_training_videos_go_from_a_category_to_its_videos_to_the_player()
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();

            phone.Do("tap TrainingVideosButton");
            Assert.Contains("[1] Label: Warm-up", phone.Do("show"));
            // item ListView n selects row n: first the Warm-up category, then its second video.
            phone.Do("item ListView 1");
            var screen = phone.Do("show");
            Assert.Contains("[page] TrainingVideos", screen);
            Assert.Contains("[1] Label: Warm-up 1", screen);
            phone.Do("item ListView 2");
            screen = phone.Do("show");
            Assert.Contains("[page] PlayVideo: Video", screen);
            Assert.Contains("WebView mediaElement: https://player.vimeo.com/video/70000502?autoplay=1", screen);
        }

        [Fact]
        public void The_class_schedule_opens_on_all_rooms_when_the_saved_room_is_gone()
        {
            var first = new Server();
            using var phone = TestPhone.SignedIn();
            phone.Do("tap SchedulersButton");
            phone.Do("pick ResourcePicker Studio");
            // The first server is disposed before its replacement starts. The new seed drops the
            // first gym's second resource, which is Studio in the picker above, so the saved room
            // no longer exists.
            first.Dispose();
            using var server = new Server(seed => seed["gyms"][0]["resources"].AsArray().RemoveAt(1));
            phone.Restart();
            phone.SignIn();

            var screen = phone.Do("tap SchedulersButton") + phone.Do("show");

            Assert.Contains("Picker ResourcePicker: Toate sălile [Toate sălile | Gym Floor | Spinning Room | Online]", screen);
            // 15 rows matches the all-rooms first page in the scrolling theory below.
            Assert.Equal(15, Rows(screen, "CalendarView"));
        }

        // Class 111 has seats, 106 is full with a waiting list, 110 full without one, 108 ana booked, 999 is no class.
        [Theory]
        [InlineData(111, "Rezervarea ta a fost confirmată.", "attendees", true)]
        [InlineData(106, "Cursul este plin, așa că ai fost adăugat pe lista de așteptare.", "waiting_list", true)]
        [InlineData(110, "Nu mai sunt locuri libere la acest curs.", "attendees", false)]
        [InlineData(108, "Rezervarea nu a putut fi făcută: poate ești deja înscris sau cursul nu mai există.", "attendees", true)]
        [InlineData(999, "Rezervarea nu a putut fi făcută: poate ești deja înscris sau cursul nu mai există.", null, false)]
        public void Reserving_a_class_tells_the_server_outcome(int id, string message, string list, bool holds)
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();
            phone.Do("tap SchedulersButton");

            // Calls the reserve method directly on the UI thread, so ids that no row carries, such
            // as 999, can be tried. The cast throws if Schedulers is not the current page.
            Device.BeginInvokeOnMainThread(() => ((Schedulers)Shell.Current.CurrentPage).AddAttendeeToCalendar(id.ToString()));

            Assert.Contains("[alert] Info: " + message + " [OK]", phone.Do("show"));
            // Only the cases that name a list check the server: 110 must not gain member 1, and
            // 108 keeps its earlier booking.
            if (list != null)
                Assert.Equal(holds, Holds(Class(server, id)[list], 1));
        }

        // A resource picked shows its classes of that day; scrolling goes on to its later days (page 1
        // again without the rows shown, then page 2): 21 Studio classes in all.
        [Theory]
        [InlineData("tap SchedulersButton", "", "CalendarView", 15, 51)]
        [InlineData("tap SchedulersButton", "pick ResourcePicker Studio", "CalendarView", 1, 21)]
        [InlineData("tap TrainingVideosButton", "", "TrainingVideoCategoryView", 15, 16)]
        [InlineData("tap TrainingVideosButton", "item ListView 1", "TrainingVideoView", 15, 17)]
        public void Scrolling_a_list_loads_the_next_pages_up_to_the_last(string open, string then, string list, int first, int all)
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();
            phone.Do(open);
            if (then != "")
                phone.Do(then);

            // Five scrolls must reach the last page, so the second count is the total: all rooms
            // go from 15 to 51.
            Assert.Equal(first, Rows(phone.Do("show"), list));
            for (int i = 0; i < 5; i++)
                phone.Do("scroll " + list);
            Assert.Equal(all, Rows(phone.Do("show"), list));
        }

        [Theory]
        [InlineData(1, "https://player.vimeo.com/video/70000501?h=a1b2c3d4e5&autoplay=1")]
        [InlineData(2, "https://player.vimeo.com/video/70000502?autoplay=1")]
        [InlineData(3, "https://videos.example/watch/503.mp4")]
        public void A_video_link_becomes_the_player_url(int row, string url)
        {
            using var server = new Server();
            using var phone = TestPhone.SignedIn();
            phone.Do("tap TrainingVideosButton");
            phone.Do("item ListView 1");

            // Row 1's Vimeo link keeps its h parameter ahead of autoplay=1; row 3, which is not on
            // Vimeo, is used unchanged.
            phone.Do("item ListView " + row);

            Assert.Contains("WebView mediaElement: " + url, phone.Do("show"));
        }
    }
}
