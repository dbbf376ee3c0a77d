/*
 * Extension methods that change a Merchant in place and return that same instance, so calls can be
 * chained. One merges fields from a second merchant, skipping nulls and any time string that
 * DateTime.TryParse rejects. Another merges a key/value dictionary into the merchant's Config. A
 * third appends to an error list, creating the list or Config on first use.
 */
using System;
using System.Collections.Generic;
using Selroro.Identity.Models;

namespace Selroro.Identity.Extensions;

public static class MerchantExtensions
{
   
    public static Merchant UpdateWith(this Merchant merchant, Merchant merchantToUpdate)
    {
        // Only null means "keep": an empty string in merchantToUpdate still overwrites the current
        // value, because ?? tests for null alone.
        merchant.Name = merchantToUpdate.Name ?? merchant.Name;
        merchant.Description = merchantToUpdate.Description ?? merchant.Description;
        merchant.Address1 = merchantToUpdate.Address1 ?? merchant.Address1;
        merchant.Address2 = merchantToUpdate.Address2 ?? merchant.Address2;
        merchant.Postcode = merchantToUpdate.Postcode ?? merchant.Postcode;
        merchant.ContactName = merchantToUpdate.ContactName ?? merchant.ContactName;
        merchant.ContactNumber = merchantToUpdate.ContactNumber ?? merchant.ContactNumber;
        // Times stay strings, and a non-empty value that fails DateTime.TryParse, such as "abc",
        // leaves the old OpenTime or CloseTime in place.
        if (!String.IsNullOrEmpty(merchantToUpdate.OpenTime))
        {
            merchant.OpenTime = DateTime.TryParse(merchantToUpdate.OpenTime, out _) 
                ? merchantToUpdate.OpenTime 
                : merchant.OpenTime;
        }
        if (!String.IsNullOrEmpty(merchantToUpdate.CloseTime))
        {
            merchant.CloseTime = DateTime.TryParse(merchantToUpdate.CloseTime, out _) 
                ? merchantToUpdate.CloseTime 
                : merchant.CloseTime;
        }
        
        return merchant;
    }

    public static Merchant UpdateConfigWith(this Merchant merchant, Dictionary<string, string> configToUpdate)
    {
        // Creating Config when it is null lets a merge into a merchant without config succeed.
        if (merchant.Config == null)
        {
            merchant.Config = new Dictionary<string, string>();
        }
        // Keys in configToUpdate win over existing ones, and existing keys absent from it are
        // kept.
        foreach (var (key, value) in configToUpdate)
        {
            if (merchant.Config.ContainsKey(key))
            {
                merchant.Config[key] = value;
            }
            else
            {
                merchant.Config.Add(key, value);
            }
        }
        return merchant;
    }
    
    public static Merchant AddError(this Merchant merchant, string error)
    {
        // The list is created on the first error.
        merchant.Errors ??= new List<string>();
        merchant.Errors.Add(error);
        return merchant;
    }
    

}
