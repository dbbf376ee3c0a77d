/*
 * Serializable package model that carries its package items as an array of item models built on
 * the package item entity.
 */
using System;
using Selroro.Server.Domain.Entities;

namespace Selroro.Server.Domain.Models
{
    [Serializable]
    public class PackageItemModel : PackageItemEntity
    {
    }
    [Serializable]
    public class PackageModel : PackageEntity
    {
        public PackageItemModel[] package_item
        {
            get;set;
        }
    }
}
