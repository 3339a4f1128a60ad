/*
 * Holds fixed product identity and contact constants, plus two display names that the static
 * constructor builds once from the short name, the version and a literal bitness label.
 */
using System;

public static class ProductInfo {

    public const string ProductWebsiteUrl = "http://www.product.example";
    public const string ProductHelpUrl = "http://www.product.example/contacts.html";
    public const string ProductFeedbackUrl = "http://www.product.example/feedback.html";
    public const string ProductBuyUrl = "http://www.product.example/buy.html";

    public const string ProductFeedbackEmail = "feedback@product.example";
    public const string ProductSupportEmail = "support@product.example";
    public const string ProductInfoEmail = "info@product.example";

    public const string ProductShortName = "SolbeRa";

    public const bool IsX64Version = false;
    public static readonly Guid UpgradeCode = new Guid("984CEEC8-D907-41BC-847A-6471D81B987A");
    /// <summary>
    /// Left without an initializer because the static constructor assigns it, as it does the full
    /// name.
    /// </summary>
    public static readonly string ProductVersionedShortName;
    public static readonly string Manufacturer = "SolbeRa Team";
    public static readonly Version Version = new Version("0.7.1.5754");
    public static readonly DateTime BuildDate = new DateTime(2011, 10, 22);
    public static readonly string ProductFullName;

    static ProductInfo()
    {

        ProductVersionedShortName = String.Format("{0} ({1})", ProductShortName, "32bit");

        // Version prints all four parts here because it was parsed from a four-part string.
        ProductFullName = String.Format("{0} {1} ({2})", ProductShortName, Version, "32bit");
    }
}
