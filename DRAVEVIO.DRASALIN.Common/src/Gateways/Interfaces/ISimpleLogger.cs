/*
 * Levelled text logger; GoogleAnalyticsGateway resolves one and writes a Debug line before each
 * hit it sends.
 */
namespace DRAVEVIO.DRASALIN.Common.Gateways.Interfaces
{
    public interface ISimpleLogger
    {
        string CurrentFileLogPath { get; }

        void Debug(string text);
        void Error(string text);
        void Fatal(string text);
        void Info(string text);
        void Trace(string text);
        void Warning(string text);
    }
}
