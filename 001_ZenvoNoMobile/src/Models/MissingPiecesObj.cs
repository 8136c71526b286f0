/*
 * Holds one record as the server returns it for missing-piece queries: order, shipper, client and
 * location details, piece counts, and the related piece orders. It also derives a display height
 * from the Pieces list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class MissingPiecesObj
{    
    public bool IsVirtual { get; set; }
    public bool IsReturn { get; set; }
    public int OrderId { get; set; }
    public string OrderReference { get; set; }
    public string ShipperReference { get; set; }
    public string Barcode { get; set; }
    public string LocationName { get; set; }
    public string BinsName { get; set; }
    public string LocationStatus { get; set; }
    public string ShipperName { get; set; }
    public string ClientName { get; set; }
    public string ConsigneeName { get; set; }
    public string status { get; set; }
    public string ClientAddressCity { get; set; }
    public int ClientId { get; set; }
    public int ClientAddressCityId { get; set; }
    public int Total { get; set; }
    /// <summary>
    /// Filled by MissingPiecesModel.ReturnOrder with a copy of MissingPieces.
    /// </summary>
    public int MissingTotal { get; set; }
    public int MissingPieces { get; set; }
    public int WithDriverPieces { get; set; }
    public List<Order> MissingPiecesList { get; set; }
    public List<Order> WithDriverPiecesList { get; set; }
    public List<Order> Pieces { get; set; }
    /// <summary>
    /// Grows by 40 per entry in Pieces, e.g. 3 entries give 120; a null Pieces gives 0 instead of
    /// throwing.
    /// </summary>
    public int Piecesheight => Pieces != null ? Pieces.Count() * 40 : 0;
}
