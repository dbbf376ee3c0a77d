/*
 * Serializable user model adding itemized invoice lines, split across two partial parts; the
 * constructor in the second part starts itemized as an empty list.
 */
using System;
using System.Collections.Generic;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public partial class UserModel : UserEntity
    {
        public List<InvoiceItemizedModel> itemized { get; set; }
    }
    public partial class UserModel
    {
        public UserModel() 
        {
            itemized = new List<InvoiceItemizedModel>();
        }
    }

    [Serializable]
    public class UserModels
    {
        public UserModel[] user { get; set; }
    }
}
