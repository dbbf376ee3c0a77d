/*
 * Loads, compares and persists the user rows attached to invoice itemized lines. The Read and
 * Reader methods turn repository entities into models and attach each row's user record, and
 * Assign hangs the results on the itemized models. Compare marks each child with an ObjectState by
 * matching ids between the stored and the incoming version, and sets the parent's state to match.
 * Delete then acts only on rows marked Deleted, while Save writes every row it is given. Compare
 * therefore has to run before Delete, because it is the step that appends removed rows to the
 * incoming collection.
 */
using Selroro.Server.Domain.Enum.State;
using Selroro.Server.Domain.Models;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Service.Implementation.User;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selroro.Server.Service.Implementation.Invoice
{
    public partial class InvoiceItemizedUserService
    {
        private readonly InvoiceItemizedUserRepo _invoiceItemizedUserRepo;
        private readonly UserService _userService;
        public InvoiceItemizedUserService(InvoiceItemizedUserRepo invoiceItemizedUserRepo, UserService userService)
        {
            this._invoiceItemizedUserRepo = invoiceItemizedUserRepo;
            this._userService = userService;
        }

        /// <summary>
        /// Null or empty lists do nothing. An id of 0 counts as a new row and gets created_at; any
        /// other id gets updated_at. The row's state is not checked here.
        /// </summary>
        public void Save(List<InvoiceItemizedUserModel> list)
        {
            if (list != null && list.Count > 0)
            {
                foreach (var u in list)
                {
                    if (u.id == 0)
                    {
                        u.created_at = DateTime.Now;
                    }
                    else
                    {
                        u.updated_at = DateTime.Now;
                    }

                    _invoiceItemizedUserRepo.Save(u);
                }
            }
        }

        /// <summary>
        /// Both flags keep their defaults, so only rows whose is_delete is false are read. The
        /// item's collection is replaced even when the result is empty.
        /// </summary>
        public void Assign(InvoiceItemizedModel itemized)
        {
            List<InvoiceItemizedUserModel> invoiceItemizedUser = this.Read(itemized);
            itemized.invoice_itemized_user = invoiceItemizedUser;
        }

        /// <summary>
        /// One read covers the whole list, and each item then takes only the rows whose
        /// invoice_itemized_id equals its id. Items with no matching row keep whatever collection
        /// they already had.
        /// </summary>
        public void Assign(List<InvoiceItemizedModel> itemized_lst, bool all = false, bool is_delete = false)
        {
            if (itemized_lst == null || itemized_lst.Count < 1)
            {
                return;
            }
            List<InvoiceItemizedUserModel> invoiceItemizedUser = Read(itemized_lst, all, is_delete);

            foreach (InvoiceItemizedModel itemized in itemized_lst)
            {
                if (invoiceItemizedUser.Any(x => x.invoice_itemized_id == itemized.id))
                {
                    itemized.invoice_itemized_user = invoiceItemizedUser.Where(x => x.invoice_itemized_id == itemized.id).ToList();
                }
            }
        }

        /// <summary>
        /// When all is true the is_delete filter is dropped and rows in both states come back.
        /// Otherwise only rows whose is_delete equals the argument are returned. The list Reader
        /// then loads users once for the whole result.
        /// </summary>
        public List<InvoiceItemizedUserModel> Read(InvoiceItemizedModel itemized, bool all = false, bool is_delete = false)
        {
            var itemizedUsers = all
                ?
                    _invoiceItemizedUserRepo.Select(x =>
                    x.invoice_itemized_id == itemized.id)
                :
                    _invoiceItemizedUserRepo.Select(x =>
                    x.invoice_itemized_id == itemized.id && x.is_delete == is_delete);

            var data = this.Reader(itemizedUsers);

            return data;
        }

        /// <summary>
        /// ids and the column name go straight to the repository's Read. Each returned row then
        /// costs a separate user lookup, unlike the list Reader.
        /// </summary>
        public List<InvoiceItemizedUserModel> Read(string ids, bool all = false, bool is_delete = false)
        {
            var itemizedUsers = _invoiceItemizedUserRepo.Read("invoice_itemized_id", ids, all, is_delete);
            List<InvoiceItemizedUserModel> list = new List<InvoiceItemizedUserModel> { };
            foreach (var m in itemizedUsers)
            {
                var e = new InvoiceItemizedUserModel();
                // Transfer data from Entity > Model
                e.InitInhertedProperties(m);
                e.user = _userService.Read(m.user_id);
                list.Add(e);
            }

            return list;
        }

        /// <summary>
        /// With read_once true the user is looked up on its own. The list Reader passes false so it
        /// can fill users from one shared read. A user_id of 0 leaves user unset.
        /// </summary>
        private InvoiceItemizedUserModel Reader(Domain.Entities.InvoiceItemizedUserEntity e, bool read_once = true)
        {
            var m = new InvoiceItemizedUserModel();
            // Transfer data from Entity > Model
            m.InitInhertedProperties(e);
            // Fill out in details
            // User
            if (read_once)
            {
                if (m.user_id != 0)
                {
                    m.user = _userService.Read(m.user_id);
                }
            }
            return m;
        }

        /// <summary>
        /// The full user set is read once through _userService.Read(true) and each row is matched
        /// against it by id. First throws if a non-zero user_id is not in that set.
        /// </summary>
        private List<InvoiceItemizedUserModel> Reader(List<Domain.Entities.InvoiceItemizedUserEntity> e_lst)
        {
            var lst = new List<InvoiceItemizedUserModel> { };
            var user_lst = _userService.Read(true);
            foreach (var e in e_lst)
            {
                var m = Reader(e, false);
                if (m.user_id != 0)
                {
                    m.user = user_lst.user.First(x => x.id == m.user_id);
                }
                lst.Add(m);
            }
            return lst;
        }

        /// <summary>
        /// Children are matched by id. For example, if the stored rows have ids 1 and 2 and the
        /// incoming rows have ids 1 and 0, and row 1's user_id changed, then 1 becomes Updated, 2
        /// becomes Deleted and 0 becomes New, and the parent becomes Updated. A changed user_id by
        /// itself does not set has_same_value to false.
        /// </summary>
        public void Compare(InvoiceItemizedModel db_itemized, InvoiceItemizedModel itemized)
        {

            var has_same_value = true;
            if (db_itemized.invoice_itemized_user != null && db_itemized.invoice_itemized_user.Count > 0)
            {//owing older data

                foreach (var db_user in db_itemized.invoice_itemized_user)
                {

                    if (itemized.invoice_itemized_user!=null && itemized.invoice_itemized_user.Any(x => x.id == db_user.id))
                    {
                        var user = itemized.invoice_itemized_user.FirstOrDefault(x => x.id == db_user.id);

                        var is_updated = user.user_id != db_user.user_id;

                        if (is_updated)
                        {
                            user.state = ObjectState.Updated;
                        }
                    }
                    else
                    {//owing older data item
                        db_user.state = ObjectState.Deleted;

                        // The deleted stored row is added to a copy of the incoming list. This
                        // lets a later Delete on the itemized collection find it.
                        var collection = new List<InvoiceItemizedUserModel>();
                        if (itemized.invoice_itemized_user != null)
                        {
                            if (itemized.invoice_itemized_user.Count > 0)
                            {
                                collection = itemized.invoice_itemized_user.ToList();
                            }
                        }
                        
                        collection.Add(db_user);

                        itemized.invoice_itemized_user = collection;

                        has_same_value = false;
                    }

                }
            }
            // Any incoming row whose id is not among the stored rows, including id 0, is marked
            // New. Deleted rows appended above carry stored ids, so they keep their Deleted state.
            if (itemized.invoice_itemized_user != null)
            {

                foreach (var itm in itemized.invoice_itemized_user)
                {
                    if (!db_itemized.invoice_itemized_user.Any(x => x.id == itm.id))
                    {
                        //set state as new added itemized user
                        itm.state = ObjectState.New;
                        has_same_value = false;
                    }
                }
            }
            // The parent's state changes only when either side has children. Otherwise it keeps
            // whatever state the caller set.
            if ((db_itemized.invoice_itemized_user != null && db_itemized.invoice_itemized_user.Count > 0) || (itemized.invoice_itemized_user != null && itemized.invoice_itemized_user.Count > 0))
            {
                if (has_same_value==false)
                {
                    itemized.state = ObjectState.Updated;
                }
                else
                {
                    itemized.state = ObjectState.NoChange;
                }
                
            }
            else
            {//both collection not owning child
             //maintainn the state in same as of parent
            }
        }


        /// <summary>
        /// Gives the parent and every child the same state, for cases where the whole item is
        /// treated as one change.
        /// </summary>
        public void Compare(InvoiceItemizedModel itemized, ObjectState code)
        {
            itemized.state = code;

            if (itemized.invoice_itemized_user != null)
            {
                if (itemized.invoice_itemized_user.Count > 0)
                {
                    foreach (var itmm in itemized.invoice_itemized_user)
                    {
                        itmm.state = code;
                    }
                }
            }
        }

        public void Merge(InvoiceItemizedModel itemized_db, InvoiceItemizedModel itemized)
        {
           

        }

        /// <summary>
        /// Setting every child id to 0 makes Save treat the rows as new and stamp created_at on
        /// them.
        /// </summary>
        public void StripId(InvoiceItemizedModel m)
        {
            if(m.invoice_itemized_user == null) { return; }

            foreach (var user in m.invoice_itemized_user)
            {
                user.id = 0;
            }
        }

        /// <summary>
        /// Children are linked to the parent's id only when it is non-zero, so a parent with id 0
        /// leaves the existing links alone. Each child's user is reloaded, and rows with user_id 0
        /// are then removed from the collection.
        /// </summary>
        public void Repair(InvoiceItemizedModel itemized)
        {
            if(itemized.invoice_itemized_user != null && itemized.invoice_itemized_user.Count > 0)
            {
                foreach(var user in itemized.invoice_itemized_user)
                {
                    if(itemized.id != 0)
                    {
                        user.invoice_itemized_id = itemized.id;
                    }

                    user.user = _userService.Read(user.user_id);
                }
            }
            if(itemized.invoice_itemized_user == null || itemized.invoice_itemized_user.Count < 0)
            {
                return;
            }

            itemized.invoice_itemized_user = itemized.invoice_itemized_user.Where(x => x.user_id != 0).ToList();
        }

        /// <summary>
        /// Only rows marked Deleted are passed to the repository, together with false and the
        /// current time. All other rows are skipped.
        /// </summary>
        public void Delete(List<InvoiceItemizedUserModel> list)
        {
            if (list != null)
            {
                foreach (var u in list)
                {
                    if (u.state == ObjectState.Deleted)
                    {
                        _invoiceItemizedUserRepo.Delete(u.id, false, DateTime.Now);
                    }
                }
            }
        }
        public void Seperate(InvoiceItemizedModel itemized)
        {
            if (itemized.invoice_itemized_user != null)
            {
                var count = itemized.invoice_itemized_user.Count;
            }
        }
    }
}
