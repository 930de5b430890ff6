using System;
using System.Data.Entity.Infrastructure;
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
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void TheGivenAccountIsUsed()
        {
            using (var context = new NotesContext(RepositoryTests.NewFile()))
            {
                IRepository<Note> repository = new WARepository<Note>(context, new WindowsIdentity("nobody"));
                try
                {
                    Assert.Throws<DbUpdateException>(() => repository.Insert(new Note { Title = "a" }));
                }
                finally
                {
                    WindowsIdentity.Impersonate(IntPtr.Zero);
                }
            }
        }
    }
}
