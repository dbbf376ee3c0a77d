/*
 * Serves payment methods from a persisted store, caching the full list in memory under one key and
 * filtering it per request. Reads map stored records to models and attach a local image path.
 * Every write goes through the repository, and most writes then call Get with refresh so the
 * cached list is rebuilt. Sync pulls the standard method list from the license service, creating
 * or updating local records and downloading their images. Records created by Sync are marked
 * generated and start disabled, and Delete only disables these rather than removing them.
 */
using System.Net;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Selroro.Interfaces;
using Selroro.License.Client.Model;
using Selroro.License.Client.Service;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Global;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Implementation;
using Selroro.Server.Utils;
using ServiceStack;
using ServiceStack.OrmLite;

namespace Selroro.Server.Service.Implementation.Payment;

public class PaymentMethodService
{
    private readonly PaymentMethodRepo _paymentMethodRepo;
    private readonly LicenseStandardPaymentMethodService _licenseStandardPaymentMethodService;
    /// <summary>
    /// Holds the unfiltered list of all payment methods under "PAYMENT_METHOD"; filtering happens
    /// on each Get call, never in the cached value.
    /// </summary>
    private readonly IMemoryCache _memoryCache;

    public PaymentMethodService(PaymentMethodRepo paymentMethodRepo,
        LicenseStandardPaymentMethodService licenseStandardPaymentMethodService,
        IMemoryCache memoryCache)
    {
        _paymentMethodRepo = paymentMethodRepo;
        _licenseStandardPaymentMethodService = licenseStandardPaymentMethodService;
        _memoryCache = memoryCache;
    }

    public PaymentMethodModels ReadDisabled()
    {
        // Passes all and disabled with no refresh, then keeps only methods created by Sync.
        var ms = Get(true, false, true);
        ms.payment_method = ms.payment_method.Where(x => x.is_generated).ToArray();

        return ms;
    }

    public PaymentMethodModels Read(bool all = false, bool refresh = false)
    {
        var ms = Get(all, refresh);
        // Methods with sequence 0 sort last, ties by id. For example, sequences 2, 0, 1 on ids 5,
        // 6, 7 come out as ids 7, 5, 6.
        ms.payment_method = ms.payment_method
            .OrderBy(x => x.sequence == 0 ? int.MaxValue : x.sequence)
            .ThenBy(x => x.id)
            .ToArray();

        return ms;
    }

    public PaymentMethodModel Read(int id)
    {
        var paymentMethodEntity = _paymentMethodRepo.Read(id);
        var d = Reader(paymentMethodEntity);
        return d;
    }


    public PaymentMethodModel Read(string payment_method_code)
    {
        // Ignores soft-deleted records, unlike FindByCode, which matches deleted ones too.
        var paymentMethodEntity = _paymentMethodRepo
            .Select(x => x.is_delete == false
                         && x.payment_method_code == payment_method_code)
            .FirstOrDefault();

        var d = Reader(paymentMethodEntity);

        return d;
    }

    public PaymentMethodModel FindByCode(string code)
    {
        var paymentMethodEntity = _paymentMethodRepo
            .Select(x => x.payment_method_code == code)
            .FirstOrDefault();

        var d = Reader(paymentMethodEntity);
        return d;
    }

    public PaymentMethodModel Create(PaymentMethodModel m)
    {
        // Rejects a clash on id or on the code of any non-deleted record, so a deleted record's
        // code can be reused.
        if (Exist(m.id) || _paymentMethodRepo.Exist(x => x.is_delete == false && x.payment_method_code == m.payment_method_code))
        {
            m.error = ErrorHelper.Select(ErrorCode.FileOrDirectoryAlreadyExist);
            return m;
        }

        m.datetime_create = DateTime.Now;
        // The cache is not refreshed here; Sync refreshes it after its loop.
        Save(m);
        return m;
    }

    private PaymentMethodModel UpdateOnly(PaymentMethodModel m)
    {
        if (!Exist(m.id, true) || !_paymentMethodRepo.Exist(x => x.payment_method_code == m.payment_method_code))
        {
            m.error = ErrorHelper.Select(ErrorCode.FileOrDirectoryNotExist);
        }

        // Reloads the stored record so that only the four fields below are taken from the request;
        // everything else in m is ignored. The request model, not the saved one, is returned.
        var u = Read(m.id);

        u.api_id = m.api_id;
        u.api_key = m.api_key;
        u.is_disabled = m.is_disabled;
        u.is_delete = m.is_delete;
        
        Save(u);
        Get(true, true);
        
        return m;
    }

    private PaymentMethodModel Update(PaymentMethodModel m)
    {
        if (!Exist(m.id, true) || !_paymentMethodRepo.Exist(x => x.payment_method_code == m.payment_method_code))
        {
            m.error = ErrorHelper.Select(ErrorCode.FileOrDirectoryNotExist);
        }

        // Unlike UpdateOnly, the whole incoming model is written.
        Save(m);
        return m;
    }

    private PaymentMethodModel Save(PaymentMethodModel m)
    {
        _paymentMethodRepo.Save(m);
        return m;
    }

    public int Save(PaymentMethodModels ms)
    {
        var changed = 0;

        // Only sequence is copied from each entry; ids not found by Exist with all set are skipped
        // and not counted. The cache is refreshed once after the loop.
        foreach (var x in ms.payment_method)
        {
            if (Exist(x.id, true))
            {
                var u = Read(x.id);
                u.sequence = x.sequence;

                Save(u);
                changed += 1;
            }
        }

        Get(true, true);
        return changed;
    }


    private PaymentMethodModel Reader(PaymentMethodEntity e)
    {
        var d = new PaymentMethodModel();
        // Copies the stored fields onto the model first, because ReadImage needs the id.
        d.InitInhertedProperties(e);
        d.image_path = ReadImage(d);
        return d;
    }

    private List<PaymentMethodModel> Reader(List<PaymentMethodEntity> list_e)
    {
        var d = new List<PaymentMethodModel>();
        foreach (var e in list_e)
        {
            d.Add(Reader(e));
        }

        return d;
    }

    public bool Exist(int id, bool all = false)
    {
        var result = _paymentMethodRepo.Exist(id, all);
        return result;
    }

    public PaymentMethodModels Get(bool all = false, bool refresh = false, bool disabled = false)
    {
        // A cached list is used only when it is non-empty and refresh is false; an empty cached
        // list forces a reload from the repository.
        if (_memoryCache.TryGetValue("PAYMENT_METHOD", out PaymentMethodModels? ms) && ms.payment_method.Length > 0 && refresh == false)
        {
            if (all)
            {
                if (disabled)
                {
                    // With disabled set, the result holds generated methods that are disabled or
                    // deleted.
                    var mx = new PaymentMethodModels
                        {payment_method = ms.payment_method.Where(x => (x.is_disabled || x.is_delete) && x.is_generated).ToArray()};

                    return mx;
                }

                // On a cache hit without disabled, the full cached list is returned whatever all
                // says.
                var my = new PaymentMethodModels
                    {payment_method = ms.payment_method};

                return my;
            }

            if (disabled)
            {
                var mx = new PaymentMethodModels
                    {payment_method = ms.payment_method.Where(x => (x.is_disabled || x.is_delete) && x.is_generated).ToArray()};

                return mx;
            }


            var mz = new PaymentMethodModels
                {payment_method = ms.payment_method};
            return mz;
        }


        var list_e = _paymentMethodRepo.Read();

        ms = new PaymentMethodModels();
        var list_d = Reader(list_e);
        ms.payment_method = list_d.ToArray();

        // Stores the full list for 30 days absolute; the filters below apply only to the returned
        // copy.
        _memoryCache.Set("PAYMENT_METHOD", ms, new MemoryCacheEntryOptions()
            .SetAbsoluteExpiration(TimeSpan.FromDays(30)));

        if (all)
        {
            // With all set, deleted records are kept and only the disabled flag must equal the
            // argument.
            var mx = new PaymentMethodModels
                {payment_method = ms.payment_method.Where(x => x.is_disabled == disabled).ToArray()};

            return mx;
        }

        // Without all, deleted records are dropped. Example: a record with is_disabled true and
        // is_delete false appears only when disabled is true.
        var m = new PaymentMethodModels
            {payment_method = ms.payment_method.Where(x => !x.is_delete && x.is_disabled == disabled).ToArray()};
        return m;
    }

    public PaymentMethodModel Process(PaymentMethodModel m)
    {
        switch (m.action)
        {
            case ActionCode.COMMON_UPDATE:
                return UpdateOnly(m);
            case ActionCode.UPDATE_PAYMENT_METHOD:
                Sync();
                // An empty model signals the sync ran; Sync itself reports no outcome.
                return new PaymentMethodModel();
            default:
                var e = new PaymentMethodModel();
                e.error = ErrorHelper.Select(ErrorCode.ILLEGAL_ACTION);
                return e;
        }
    }

    private void Sync()
    {
        // Does nothing without a connection or in offline mode, and also when the license service
        // returns null or an error.
        if (!MiscUtils.Internet() || AppDb.config.offline_mode)
        {
            return;
        }

        StandardPaymentMethodModels? paymentMethodModels = _licenseStandardPaymentMethodService.Get();
        if (paymentMethodModels is null || paymentMethodModels.error != null)
        {
            return;
        }

        var changed = false;
        foreach (StandardPaymentMethodModel m in paymentMethodModels.payment_method_list)
        {
            // Only non-deleted local records count as a match, so a code whose records are all
            // deleted gets a new record.
            if (_paymentMethodRepo.Exist(x => x.payment_method_code == m.payment_method_code && x.is_delete == false))
            {
                var u = Read(m.payment_method_code);
                // The image is downloaded when its local file is missing, even if the record
                // itself is current.
                if (File.Exists(Location.PaymentMethod($"{u.id}.jpg")) == false)
                {
                    SyncImage(m.image_url, u);
                    changed = true;
                }

                // Updates only when the local timestamp_update is older than the remote one, then
                // downloads the image again.
                if (_paymentMethodRepo.Exist(x => x.payment_method_code == m.payment_method_code 
                                                  && x.timestamp_update < m.timestamp_update
                                                  && x.is_delete == false))
                {
                    Map(m, u);
                    Update(u);
                    SyncImage(m.image_url, u);
                    changed = true;
                }
            }
            else
            {
                // New records from the standard list start generated and disabled, so they stay
                // hidden from the default Read until enabled.
                var n = new PaymentMethodModel();
                n.is_generated = true;
                n.is_disabled = true;
                Map(m, n);
                Create(n);

                SyncImage(m.image_url, n);
                changed = true;
            }
        }

        if (changed)
        {
            // One cache refresh covers all changes made in the loop.
            Get(true, true);
        }
    }

    public void SyncImage(string image_url, PaymentMethodModel m)
    {
        try
        {
            // An empty URL leaves any existing image untouched. Download failures are sent to
            // Sentry and swallowed, so Sync continues with the next method.
            if (string.IsNullOrEmpty(image_url))
            {
                return;
            }

            var filename = $"{m.id}.jpg";
            var localFilePath = Location.PaymentMethod(filename);

            using (var client = new WebClient())
            {
                // DownloadFile writes to the id-based file path, replacing an earlier image with
                // the same name.
                client.DownloadFile(new Uri(image_url), localFilePath);
            }
        }
        catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
        }
    }

    private string ReadImage(PaymentMethodModel m)
    {
        var path = Location.PaymentMethod($"{m.id}.jpg");
        if (File.Exists(path))
        {
            // Returns the path relative to AppDb.path_root plus the file's last write time, so the
            // URL changes whenever the image is rewritten. It returns null when no file exists.
            return path.Replace(AppDb.path_root, string.Empty) + $"?timestamp={Timestamp(path)}";
        }

        return null;
    }

    private string Timestamp(string path)
    {
        var mod = File.GetLastWriteTime(path);
        var unixTimeStamp = mod.ToUnixTimestamp();
        return unixTimeStamp.ToString();
    }

    private void Map(StandardPaymentMethodModel source, PaymentMethodModel target)
    {
        // Copies the fields supplied by the standard list, including timestamp_update, which the
        // next Sync compares. Local settings such as api_id, api_key, sequence, is_disabled and
        // is_generated are not touched.
        target.currency_code = source.currency_code;
        target.payment_method_code = source.payment_method_code;
        target.codename = source.codename;
        target.name_abbrev = source.name_abbrev;
        target.name = source.name;
        target.enable_drawer = source.enable_drawer;
        target.enable_receipt = source.enable_receipt;
        target.is_cash = source.is_cash;
        target.is_integrated = source.is_integrated;
        target.type = source.type;
        target.timestamp_update = source.timestamp_update;
    }

    public PaymentMethodModel Delete(int id, bool hardDelete = false)
    {
        var m = new PaymentMethodModel();
        // Accepts a record found by Exist, or one that is deleted but still enabled.
        if (Exist(id) || _paymentMethodRepo.Exist(x => x.id == id && x.is_disabled == false && x.is_delete))
        {
            var u = Read(id);

            // A generated record is kept and only disabled; while it stays undeleted, Sync still
            // finds it by code instead of creating a new one.
            if (u.is_generated)
            {
                u.is_disabled = true;
            }

            // Sequence is reset before any repository delete, so a restored record sorts last.
            u.sequence = 0;

            Save(u);

            if (u.is_generated == false)
            {
                // Only records not created by Sync reach the repository delete, soft or hard as
                // requested.
                _paymentMethodRepo.Delete(id, hardDelete);
            }

            Get(true, true);
            return m;
        }

        m.error = ErrorHelper.Select(ErrorCode.FileOrDirectoryNotExist);
        return m;
    }
}
