using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PelneVan.Applications.Pxrite.Model
{
    /// <summary>
    /// Provides common tools set.
    /// </summary>
    public class Toolset
    {
        /// <summary>
        /// Backing list for Tools. It is kept private so the set of tools cannot change after
        /// construction.
        /// </summary>
        private List<Tool> tools;



        /// <summary>
        /// Initializes a new instance of the Toolset class.
        /// </summary>
        public Toolset(Toolbox toolbox)
        {
            // This check runs before any tool is created, so no tool is ever built with a null
            // toolbox.
            if (toolbox==null)
            {
                throw new ArgumentNullException("toolbox");
            }

            { // tools.
                this.tools=new List<Tool>();

                // Each assignment is also the item added, so a named property and its entry in
                // Tools are the same instance. The order of these Add calls fixes the order of
                // Tools.
                tools.Add(this.SpritePicker=new SpritePickerTool(toolbox));
                tools.Add(this.Pencil=new PencilTool(toolbox));
                tools.Add(this.Line=new LineTool(toolbox));
                tools.Add(this.Rectangle=new RectangleTool(toolbox));
                tools.Add(this.Fill=new FillTool(toolbox));
                tools.Add(this.RegionRectangle=new RegionRectangleTool(toolbox));
                tools.Add(this.RegionFill=new RegionFillTool(toolbox));
                tools.Add(this.PixelMove=new PixelMoveTool(toolbox));

                // This is a read-only view over the private list. Callers can enumerate the tools
                // but cannot add, remove or replace them.
                this.Tools=new ReadOnlyCollection<Tool>(tools);
            }
        }



        /// <summary>
        /// Gets all tools.
        /// </summary>
        public ReadOnlyCollection<Tool> Tools
        {
            get;
            private set;
        }



        /// <summary>
        /// Gets a sprite picker tool.
        /// </summary>
        public Tool SpritePicker
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a pencil tool.
        /// </summary>
        public Tool Pencil
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a line tool.
        /// </summary>
        public Tool Line
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a rectangle tool.
        /// </summary>
        public Tool Rectangle
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a fill tool.
        /// </summary>
        public Tool Fill
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a region rectangle tool.
        /// </summary>
        public Tool RegionRectangle
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a region fill tool.
        /// </summary>
        public Tool RegionFill
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a pixel move tool.
        /// </summary>
        public Tool PixelMove
        {
            get;
            private set;
        }
    }
}
