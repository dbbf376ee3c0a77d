/*
 * Maps user create, read, update and delete onto the user service: PUT creates, POST updates,
 * DELETE removes by id and GET reads the users. Each write returns the service's integer result.
 */
using Selroro.Server.Controller.Abstract;
using Selroro.Server.Service.Implementation.User;
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Controller
{
    public class UserController : AuthBaseController
    {
        private readonly UserService _ser = new UserService();

        public int Put(UserModel user)
        {
            return _ser.Create(user);
        }

        public int Post(UserModel user)
        {
            return _ser.Update(user);
        }

        public int Delete(string id)
        {
            // int.Parse throws a FormatException for an id that is not a number, such as "abc", so
            // no delete is attempted.
            return _ser.Delete(int.Parse(id));
        }

        public object Get()
        {
            return _ser.Read(false);
        }
    }
}
