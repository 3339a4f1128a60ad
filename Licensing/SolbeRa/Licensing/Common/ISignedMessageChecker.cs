/*
 * Checks a DSA-signed message and returns the message part.
 */
namespace SolbeRa.Licensing.Common
{
  public interface ISignedMessageChecker
  {
    void InitializeFromXmlString(string fileName);
    byte[] CheckDsaSignatureAndGetMessage(byte[] messageWithSign);
  }
}
