/*
 * Two phrase lists, clients and employees, returned for a shift list lookup.
 */
using System.Collections.Generic;

namespace RennoNia.Models.Shift.Operations
{
    public class ShiftListLookupData
    {
        public List<PhraseItemModel> Clients { get; set; }
        public List<PhraseItemModel> Employees { get; set; }
    }
}
