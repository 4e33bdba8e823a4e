using System;
using PelneVan.Applications.Pxrite.Model;
using PelneVan.Operations;

namespace PelneVan.Applications.Pxrite.Tests
{
    internal static class Fixtures
    {
        /// <summary>The project that the program's New Project command makes: one screen, image, palette and sprite.</summary>
        public static Project NewProject(UndoableOperationHistory history)
        {
            var project = new Project();
            // Goes through the given history, so an Undo past a test's own steps takes this screen
            // back out.
            history.Execute(project.NewDefaultScreen(DateTime.Now));
            return project;
        }
    }
}
