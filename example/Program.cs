/*
 * Runs one insert, list, find, update and delete sequence against a SQLite file, first through
 * Repository<Note> and then through WARepository<Note> with a Windows identity, printing each
 * result. Run takes the repository from a factory, so both types share the sequence. The second
 * pass adds new rows to the same file, and List hides the older rows by id.
 */
using System;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Security.Principal;
using Torravan.Data.Repository;

namespace Torravan.Data.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("Repository<Note>");
            Run(args[0], context => new Repository<Note>(context));

            // When args[1] is given it names the account; otherwise the account running the
            // process is used.
            var identity = args.Length > 1 ? new WindowsIdentity(args[1]) : WindowsIdentity.GetCurrent();
            Console.WriteLine("WARepository<Note> as " + identity.Name);
            try
            {
                Run(args[0], context => new WARepository<Note>(context, identity));
            }
            catch (DbUpdateException ex)
            {
                // GetBaseException gives the innermost exception, whose message is the one that
                // says why the write failed.
                Console.WriteLine("refused: " + ex.GetBaseException().Message);
            }
        }

        /// <summary>
        /// The update and the deletes use a second context, since a detached copy can't be
        /// attached where the original is tracked.
        /// </summary>
        public static void Run(string path, Func<NotesContext, dynamic> open)
        {
            var notes = new[] { new Note { Title = "Shop", Body = "Milk" }, new Note { Title = "Idea", Body = "Bus" }, new Note { Title = "Call", Body = "Dentist" } };
            using (var context = new NotesContext(path))
            {
                var repository = open(context);
                foreach (var note in notes)
                {
                    repository.Insert(note);
                    // This relies on Insert having saved the row and filled in its generated Id.
                    Console.WriteLine($"inserted {note.Id}");
                }
                List("listed", repository.GetEntities(), notes[0].Id);
                Note found = repository.GetById(notes[1].Id);
                Console.WriteLine($"found {found.Id}: {found.Title}, {found.Body}");
            }
            using (var context = new NotesContext(path))
            {
                var repository = open(context);
                repository.Update(new Note { Id = notes[1].Id, Title = "Idea", Body = "Bike" });
                repository.Delete(notes[0].Id);
                repository.Delete(new Note { Id = notes[2].Id });
                List("updated 2nd, deleted 1st by id and 3rd detached", repository.GetEntities(), notes[0].Id);
            }
        }

        private static void List(string step, IQueryable<Note> notes, int firstId)
        {
            Console.WriteLine(step + ":");
            // AUTOINCREMENT never reuses ids, so on a second pass over the same file (ids 4 to 6
            // after 1 to 3) this filter drops rows from earlier runs. It still works after
            // notes[0] is deleted.
            foreach (var note in notes.Where(n => n.Id >= firstId).OrderBy(n => n.Title))
            {
                Console.WriteLine($"  {note.Id}: {note.Title}, {note.Body}");
            }
        }
    }
}
