// Stand-in for Microsoft.Office.Interop.Word: only the members PelnoDor calls.
// Application starts the installed Word ("Word.Application") and drives it through
// late-bound COM (IDispatch); without Word it throws when constructed.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    public interface _Application
    {
        bool Visible { get; set; }

        Documents Documents { get; }

        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Application : _Application
    {
        private object _word;

        public Application()
        {
            var type = Type.GetTypeFromProgID("Word.Application");
            if (type == null)
            {
                throw new COMException("Microsoft Word is not installed (ProgID \"Word.Application\" is not registered).");
            }

            _word = Activator.CreateInstance(type);
        }

        public bool Visible
        {
            get { return (bool)LateBound.Get(Word, "Visible"); }
            set { LateBound.Set(Word, "Visible", value); }
        }

        public Documents Documents
        {
            get { return new Documents(LateBound.Get(Word, "Documents")); }
        }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            var word = Word;
            try
            {
                LateBound.Call(word, "Quit", SaveChanges, OriginalFormat, RouteDocument);
            }
            finally
            {
                // Unlike the real interop class, this stub releases its COM object in Quit, and
                // any later use throws InvalidOperationException.
                _word = null;
                LateBound.Release(word);
            }
        }

        private object Word
        {
            get
            {
                if (_word == null)
                {
                    throw new InvalidOperationException("Word has already quit.");
                }

                return _word;
            }
        }
    }
}
