/*
 * Read-only token view of an e-mail and insert time, implemented by AuthToken.
 */
using System;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Interfaces
{
    public interface IAuthToken
    {
        string Email { get; }

        DateTime InsertDate { get; }
    }
}
