using Drarevel.Properties;
using System;
using System.Threading;
using System.Windows.Forms;

namespace Drarevel
{
    public partial class PantallaCargando : Form
    {
        /// <summary>
        /// Delegate for cross threaded call to close
        /// </summary>
        private delegate void CloseDelegate();

        /// <summary>
        /// The splash screen singleton application instance.
        /// </summary>
        private static PantallaCargando splashForm;

        public PantallaCargando()
        {
            InitializeComponent();
        }

        #region [ MEMBROS PANTALLA CARGANDO 1.1.0 ] 

        /// <summary>
        /// Muestra la pantalla de carga de la App
        /// </summary>
        public static void MostrarPantallaCargando()
        {
            if (splashForm != null)
            {
                return;
            }
            // A background thread does not keep the process alive after the main thread exits.
            var t = new Thread(Mostrar) { IsBackground = true };
            // Windows Forms needs a single-threaded apartment on the thread running the form.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        private static void Mostrar()
        {
            splashForm = new PantallaCargando();

            splashForm.Cursor = Cursors.WaitCursor;
            Application.Run(splashForm);
        }

        public static void Cerrar()
        {
            // The form belongs to the splash thread, so Invoke runs the close there and waits for
            // it. Invoke needs the window, which the splash thread may not have created yet.
            while (splashForm == null || !splashForm.IsHandleCreated) Thread.Sleep(10);
            splashForm.Invoke(new CloseDelegate(CerraPantallaCargando));
        }

        private static void CerraPantallaCargando()
        {
            splashForm.Close();
            splashForm.Cursor = Cursors.Arrow;
            splashForm = null;
        }


        #endregion [ MEMBROS PANTALLA CARGANDO 1.1.0 ]
    }
}
