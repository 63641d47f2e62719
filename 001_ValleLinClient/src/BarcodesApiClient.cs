/*
 * Implements the barcode repository over HTTP; barcode text is URL-escaped in the path, so
 * characters such as "/" or spaces stay inside one segment.
 */
using ValleLin.Core.Interfaces.Repositories;
using ValleLin.Core.Models;
using System;
using System.Collections.Generic;

namespace ValleLin.Client;

public class BarcodesApiClient : ApiClientBase, IBarcodesRepository
{
    public BarcodesApiClient(System.Net.Http.HttpClient http) : base(http) { }

    public Barcode? GetByBarcode(string barcode)
        => Get<Barcode>($"api/barcodes/{Uri.EscapeDataString(barcode)}");

    public List<Barcode> GetForItem(int itemId)
        => GetList<Barcode>($"api/barcodes/for-item/{itemId}");

    public void Upsert(Barcode b) => Post("api/barcodes", b);

    /// <summary>
    /// new hides the inherited Delete(string), and base.Delete is called explicitly so this method
    /// does not call itself again.
    /// </summary>
    public new void Delete(string barcode) => base.Delete($"api/barcodes/{Uri.EscapeDataString(barcode)}");
}
