// Report notes (M10-16-61, frmMasterRepNotes): the screen's view model saves a note for its report and the note's
// month, reloads it through GSTRepository, and gives a second note its own id. The view model is made without its
// constructor, whose top bar loads WPF images that Mono lacks.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Infrastructure.Repositories.EF;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Reports
{
    [Collection("ContextFactory")]
    public class ReportNotesTests
    {
        private static frmMasterRepNotesViewModel notesScreen(int noteRepID)
        {
            var vm = (frmMasterRepNotesViewModel)FormatterServices.GetUninitializedObject(typeof(frmMasterRepNotesViewModel));
            vm.ReportNotes = new ObservableCollection<ReportNoteItem>();
            vm.LoadNotes(noteRepID, 0, 0, 0, new DateTime(2025, 5, 31));
            return vm;
        }

        private static void call(frmMasterRepNotesViewModel vm, string method)
            => typeof(frmMasterRepNotesViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);

        [Fact]
        public void NoteSavedForAReportReloadsWithItsText_AndASecondNoteTakesANewId()
        {
            var db = new InMemoryMasterDbContext();
            ServiceRegistry.Register<IGSTRepository>(new GSTRepository(db));
            CompSettings.CurFY = new DateTime(2025, 4, 1);

            var screen = notesScreen(7);
            (screen.NoteDate, screen.NotesContent) = ("10-05-2025", "  Stock counted on the 10th ");
            call(screen, "saveNote");

            var reopened = notesScreen(7);
            var note = Assert.Single(reopened.ReportNotes);
            Assert.Equal(("Stock counted on the 10th", new DateTime(2025, 5, 10), "2025 - 26"), (note.Description, note.FeededDate, note.FeededFY));
            Assert.Empty(notesScreen(8).ReportNotes);   // another report's notes stay apart

            call(reopened, "addNote");
            reopened.NotesContent = "Rates revised";
            call(reopened, "saveNote");
            Assert.Equal(new[] { "Stock counted on the 10th", "Rates revised" }, notesScreen(7).ReportNotes.Select(n => n.Description));
            Assert.Equal(2, db.ReportNotesSet.Select(n => n.NoteId).Distinct().Count());
            Assert.Equal(5, db.ReportNotesSet.First().FinYear.Month);
        }

        [Fact]
        public void QuitWithATypedNewNote_AsksBeforeDiscardingIt()
        {
            ServiceRegistry.Register<IGSTRepository>(new GSTRepository(new InMemoryMasterDbContext()));
            CompSettings.CurFY = new DateTime(2025, 4, 1);

            var screen = notesScreen(7);
            call(screen, "addNote");
            screen.NotesContent = "Stock counted on the 10th";
            call(screen, "quitNote");
            Assert.True(screen.IsUnsavedConfirmVisible);
        }
    }
}
