/*
 * Signs messages with DSA after loading the key material from a file.
 */
namespace SolbeRa.Licensing.Common
{
  public interface IMessageSigner
  {
    void InitializeFromFile(string fileName);
    byte[] GetDsaSignedMessage(byte[] messageToSign);
  }
}
