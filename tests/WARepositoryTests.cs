/*
 * Checks WARepository<Note> against Repository<Note>. Under the current account it must print
 * exactly what Program.Run prints through Repository<Note>. Under another account, writes are
 * refused, and so are reads once the file is restricted, with the process user unchanged after
 * each refusal.
 */
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using Torravan.Data.Example;
using Torravan.Data.Repository;
using Xunit;

namespace Torravan.Data.Tests
{
    [Collection("Process user")]
    public class WARepositoryTests
    {
        [Fact]
        public void UnderTheCurrentAccountItGivesTheSameResultsAsRepository()
        {
            var identity = WindowsIdentity.GetCurrent();
            string viaRepository = Output(context => new Repository<Note>(context));
            string viaWARepository = Output(context => new WARepository<Note>(context, identity));
            // Each Output call uses a fresh file, so the ids match and both runs should show the
            // updated second note.
            Assert.Contains("2: Idea, Bike", viaRepository);
            Assert.Equal(viaRepository, viaWARepository);
        }

        private static string Output(Func<NotesContext, IRepository<Note>> open)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Program.Run(RepositoryTests.NewFile(), open);
            }
            finally
            {
                // Console.Out is restored in finally so that a failing Run can't leave later
                // output going into the StringWriter.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void TheGivenAccountIsUsed()
        {
            string path = RepositoryTests.NewFile();
            void Refused<E>(Action call) where E : Exception
            {
                Assert.Throws<E>(call);
                // After the exception, the current identity must still be the process user.
                Assert.Equal(Environment.UserName, WindowsIdentity.GetCurrent().Name);
            }
            using (var context = new NotesContext(path))
            {
                var repository = new WARepository<Note>(context, new WindowsIdentity("nobody"));
                Refused<DbUpdateException>(() => repository.Insert(new Note { Title = "a" }));
                Refused<DbUpdateException>(() => repository.Update(new Note { Id = 1 }));
                Refused<DbUpdateException>(() => repository.Delete(new Note { Id = 2 }));
                repository.Delete(3);
                // chmod 600 limits the file to its owner. WaitForExit makes the new mode take
                // effect before the reads below, which are expected to fail for the other account.
                Process.Start("chmod", "600 " + path).WaitForExit();
                Refused<EntityException>(() => repository.GetEntities());
                Refused<EntityException>(() => repository.GetById(3));
            }
        }
    }
}
