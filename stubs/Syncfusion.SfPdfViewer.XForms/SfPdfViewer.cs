// Stand-in for Syncfusion's PDF viewer (Syncfusion.SfPdfViewer.XForms), which no registry here
// serves. No renderer is rebuilt: the viewer holds the stream it is given.
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class Toolbar
    {
        public bool Enabled { get; set; } = true;
    }

    public class SfPdfViewer : Xamarin.Forms.View
    {
        public static readonly BindableProperty InputFileStreamProperty =
            BindableProperty.Create(nameof(InputFileStream), typeof(Stream), typeof(SfPdfViewer));

        /// <summary>
        /// Toolbar has no default value here, so it is null until one is assigned; Syncfusion's
        /// viewer comes with a Toolbar object, on which Toolbar.Enabled can be set directly.
        /// </summary>
        public static readonly BindableProperty ToolbarProperty =
            BindableProperty.Create(nameof(Toolbar), typeof(Toolbar), typeof(SfPdfViewer));

        public static readonly BindableProperty EnableDocumentLinkAnnotationProperty =
            BindableProperty.Create(nameof(EnableDocumentLinkAnnotation), typeof(bool), typeof(SfPdfViewer), true);

        public static readonly BindableProperty BookmarkNavigationEnabledProperty =
            BindableProperty.Create(nameof(BookmarkNavigationEnabled), typeof(bool), typeof(SfPdfViewer), true);

        public Stream InputFileStream
        {
            get { return (Stream)GetValue(InputFileStreamProperty); }
            set { SetValue(InputFileStreamProperty, value); }
        }

        public Toolbar Toolbar
        {
            get { return (Toolbar)GetValue(ToolbarProperty); }
            set { SetValue(ToolbarProperty, value); }
        }

        public bool EnableDocumentLinkAnnotation
        {
            get { return (bool)GetValue(EnableDocumentLinkAnnotationProperty); }
            set { SetValue(EnableDocumentLinkAnnotationProperty, value); }
        }

        public bool BookmarkNavigationEnabled
        {
            get { return (bool)GetValue(BookmarkNavigationEnabledProperty); }
            set { SetValue(BookmarkNavigationEnabledProperty, value); }
        }
    }
}
