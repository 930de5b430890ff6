/*
 * xUnit tests of Repository<Note>, each against a new temporary SQLite file, so ids start at 1 in
 * insertion order. Tests that check persistence read back through a second NotesContext on the
 * same file. That way they see what reached the database, not what a context has tracked.
 */
using System;
using System.IO;
using System.Linq;
using Torravan.Data.Example;
using Torravan.Data.Repository;
using Xunit;

namespace Torravan.Data.Tests
{
    // WARepositoryTests switches the user of the whole process: no test may run beside it.
    [Collection("Process user")]
    public class RepositoryTests
    {
        internal static string NewFile()
        {
            // The Guid name keeps tests from sharing a file, and NotesContext creates the table
            // when the file is new.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        }

        [Fact]
        public void InsertWritesTheRecordAtOnce()
        {
            string path = NewFile();
            using (var context = new NotesContext(path))
            using (var other = new NotesContext(path))
            {
                IRepository<Note> repository = new Repository<Note>(context);
                var note = new Note { Title = "Shopping", Body = "Milk" };
                repository.Insert(note);
                // The other context never saw the insert, so this passes only if Insert saved at
                // once.
                Assert.Equal("Milk", other.Notes.Single(n => n.Id == note.Id).Body);
            }
        }

        [Fact]
        public void RefinedQueryAndGetById()
        {
            using (var repository = new Repository<Note>(new NotesContext(NewFile())))
            {
                foreach (var title in new[] { "b", "c", "a" })
                {
                    repository.Insert(new Note { Title = title, Body = title == "c" ? "other" : "mine" });
                }
                // Where and OrderBy compose onto the returned query; "b" and "a" have Body "mine",
                // which gives a then b.
                var titles = repository.GetEntities().Where(n => n.Body == "mine").OrderBy(n => n.Title).Select(n => n.Title);
                Assert.Equal(new[] { "a", "b" }, titles.ToArray());
                // Ids follow insertion order: b is 1, c is 2 and a is 3, so id 4 matches no row
                // and GetById returns null.
                Assert.Equal("c", repository.GetById(2).Title);
                Assert.Null(repository.GetById(4));
            }
        }

        [Fact]
        public void UpdateOfADetachedCopyWritesEveryColumn()
        {
            string path = NewFile();
            using (var repository = new Repository<Note>(new NotesContext(path)))
            {
                repository.Insert(new Note { Title = "Idea", Body = "Bus" });
            }
            using (var repository = new Repository<Note>(new NotesContext(path)))
            {
                // Body is left null on this detached copy, and the check below expects it to be
                // stored as null rather than kept as Bus.
                repository.Update(new Note { Id = 1, Title = "Plan" });
            }
            using (var context = new NotesContext(path))
            {
                var stored = context.Notes.Single();
                Assert.Equal("Plan", stored.Title);
                Assert.Null(stored.Body);
            }
        }

        [Fact]
        public void DeleteByIdDetachedAndTracked()
        {
            string path = NewFile();
            using (var repository = new Repository<Note>(new NotesContext(path)))
            {
                foreach (var title in new[] { "a", "b", "c", "d" })
                {
                    repository.Insert(new Note { Title = title });
                }
            }
            using (var repository = new Repository<Note>(new NotesContext(path)))
            {
                // This covers the three ways to delete: by id (1), a detached copy holding only
                // the id (2), and the instance this context tracks (3). Only d is left.
                repository.Delete(1);
                repository.Delete(new Note { Id = 2 });
                repository.Delete(repository.GetById(3));
                Assert.Equal(new[] { "d" }, repository.GetEntities().Select(n => n.Title).ToArray());
            }
        }

        [Fact]
        public void DisposeDisposesTheContext()
        {
            var context = new NotesContext(NewFile());
            new Repository<Note>(context).Dispose();
            // A disposed DbContext throws InvalidOperationException on use, so this shows that the
            // repository disposed it.
            Assert.Throws<InvalidOperationException>(() => context.Notes.Count());
        }
    }
}
