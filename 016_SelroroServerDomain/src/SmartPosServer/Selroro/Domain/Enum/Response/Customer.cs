/*
 * Response envelope for customer calls pairing a status with an optional message and an untyped
 * payload; none of the constructors set payload, so it stays null until assigned.
 */
using Selroro.Server.Domain.Models;

namespace Selroro.Server.Domain.Enum.Response
{
    public class CustomerResponseModel
    {
        public object payload { get; set; }
        public CustomerResponseStatus status { get; set; }
        public string message { get; set; }

        public CustomerResponseModel()
        {
        }

        public CustomerResponseModel(CustomerResponseStatus code)
        {
            status = code;
        }

        public CustomerResponseModel(CustomerResponseStatus code, string message)
        {
            this.status = code;
            this.message = message;
        }
    }
}
