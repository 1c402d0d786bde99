// Stand-in for the NiceLabel 5 automation library (a label-design host that drives a label
// printer, not available here). NiceApp is the automation interface; NiceAppClass creates it.
using System.IO;

namespace NiceLabel5WR
{
    public interface NiceApp
    {
        /// <summary>
        /// Opens a template; gives null and sets ErrorMessage when the file does not exist.
        /// </summary>
        NiceLabel LabelOpenEx(string FileName);
        string ErrorMessage { get; }
        void Quit();
    }

    public class NiceAppClass : NiceApp
    {
        string _ErrorMessage = "";

        public NiceLabel LabelOpenEx(string FileName)
        {
            if (!File.Exists(FileName))
            {
                _ErrorMessage = "No existe la etiqueta " + FileName;
                return null;
            }
            _ErrorMessage = "";
            return new NiceLabel(FileName);
        }

        public string ErrorMessage { get { return _ErrorMessage; } }

        public void Quit()
        {
        }
    }
}
