using System;
using Utils;

public static class ProductInfo
{
    public const string ProductWebsiteUrl = @"http://product.example";
    public const string ProductHelpUrl = @"http://product.example/contacts.html";
    public const string ProductFeedbackUrl = @"http://product.example/feedback.html";
    public const string ProductBuyUrl = @"http://product.example/buy.html";

    public const string ProductFeedbackEmail = @"feedback@product.example";
    public const string ProductSupportEmail = @"support@product.example";
    public const string ProductInfoEmail = @"info@product.example";

    public const string ProductShortName = "SolbeRa";

    public static readonly string ProductVersionedShortName = string.Format("{0} ({1})", ProductShortName, Architecture.Bitness);

    public static readonly string Manufacturer = "SolbeRa Team";

    public static readonly Version Version = Version.Parse("0.7.1.5754");
    public static readonly DateTime BuildDate = new DateTime(2011, 10, 22);

    public static readonly Guid UpgradeCode = Guid.Parse("984CEEC8-D907-41BC-847A-6471D81B987A");

    public const bool IsX64Version =
#if X64
        true;
#else
        false;
#endif

    public static readonly string ProductFullName = string.Format("{0} {1} ({2})", ProductShortName, Version, Architecture.Bitness);
}
