/*
 * Returns an account id that is never Guid.Empty: it takes the identity manager's id whenever that
 * is non-empty and differs from the cached one, and otherwise falls back to a random Guid that
 * then stays cached.
 */
using System;
using Assets.__garvoVoVNext.Identity.IdentityManager;

public class AccountInformationHolder : zfMonoBehaviourSingleton<AccountInformationHolder>
{
    private Guid _id = Guid.Empty;
    public Guid Id
    {
        get
        {
            if (_id == Guid.Empty || _id != garvoVoIdentityManagervNext.Instance.garvoVoId &&
                garvoVoIdentityManagervNext.Instance.garvoVoId!= Guid.Empty)
            {
                _id = garvoVoIdentityManagervNext.Instance.garvoVoId;
            }
            if (_id == Guid.Empty)
            {
                _id = Guid.NewGuid();
            }
            return _id;
        }
        set { _id = value; }
    }
}
