using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ValleLin.Core.Models
{
    /// <summary>
    /// A supplier, possibly a branch under ParentVendorId.
    /// </summary>
    public class Vendor
    {
        public int      VendorId             { get; set; }

        public bool IsCorporate { get; set; }
        public int? ParentVendorId { get; set; }

        public string?  VendorCode           { get; set; }
        
        /// <summary>
        /// Rejects null, empty and whitespace names. The null! default means the name must be set
        /// before validation.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "Vendor name is required.")]
        public string   Name                 { get; set; } = null!;

        /// <summary>Human-readable store or branch identifier, e.g. "Store #1042" or "DC — Houston".</summary>
        public string? StoreLocation         { get; set; }

        public string?  Notes                { get; set; }
        public bool     IsActive             { get; set; }

        /// <summary>
        /// How this vendor can be used in procurement planning.
        /// "Shop"    — item can be shopped for (purchasing run) but not delivered.
        /// "Deliver" — vendor delivers to us; item cannot be shopped at out-of-aisle vendors.
        /// "Both"    — item qualifies for both shopping runs and delivery orders.
        /// </summary>
        public string FulfillmentMode { get; set; } = "Shop";

        /// <summary>Account number with this vendor, if applicable.</summary>
        public string? AccountNumber { get; set; }

        // ---- Physical address ----
        public string? Address  { get; set; }
        public string? City     { get; set; }
        public string? State    { get; set; }
        public string? Zip      { get; set; }

        // ---- Web ----
        public string? WebsiteUrl { get; set; }

        // ---- Portal credentials ----
        public string? LoginUsername { get; set; }
        public string? LoginPassword { get; set; }

        // ---- Shopping-run economics (multi-vendor planning) ----

        /// <summary>Gas-cost distance to this vendor from our base (miles one way).
        /// Feeds vendor selection in shopping list optimization. 0 when unknown.</summary>
        public decimal DistanceOneWay { get; set; }

        /// <summary>
        /// Null means the lead time is unknown.
        /// </summary>
        public int? LeadTimeDays { get; set; }

        public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;
        public DateTime UpdatedUtc { get; set; } = DateTime.UtcNow;

        // Computed for UI purposes
        public bool CanShop => string.Equals(FulfillmentMode, "Shop", StringComparison.OrdinalIgnoreCase)
                            || string.Equals(FulfillmentMode, "Both", StringComparison.OrdinalIgnoreCase)
                            || string.IsNullOrEmpty(FulfillmentMode);
        /// <summary>
        /// An empty or null FulfillmentMode counts as Shop only, never Deliver. Any value other
        /// than the three modes makes both flags false.
        /// </summary>
        public bool CanDeliver => string.Equals(FulfillmentMode, "Deliver", StringComparison.OrdinalIgnoreCase)
                               || string.Equals(FulfillmentMode, "Both", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Example: Name "Acme" with location "Store #1042" gives "Acme (Store #1042)". A blank
        /// location gives Name alone.
        /// </summary>
        public string DisplayName => string.IsNullOrWhiteSpace(StoreLocation)
            ? Name
            : $"{Name} ({StoreLocation})";
    }

    /// <summary>
    /// Known ways of contacting a vendor.
    /// </summary>
    public static class VendorContactMethods
    {
        public const string Email  = "Email";
        public const string Phone  = "Phone";
        public const string Portal = "Portal";
        public const string Other  = "Other";

        /// <summary>
        /// Holds the four method constants in a fixed order.
        /// </summary>
        public static readonly string[] All = [Email, Phone, Portal, Other];
    }
}
