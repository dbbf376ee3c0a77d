/*
 * Accepts a posted InstallCommand and always answers with a freshly constructed InstallCommand,
 * ignoring the input.
 */
using Selroro.Bot.Model;
using Selroro.Server.Controller.Abstract;
using System.Windows;

namespace Selroro.Server.Controller
{
    public class DatabaseController:BaseController
    {


        public InstallCommand Post(InstallCommand cmd)
        {
            return new InstallCommand();
        }
      

    }
}
