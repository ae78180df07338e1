/*
 * Friend-list response in which each friend carries summary data of type T.
 */
using System.Collections.Generic;

public class BcListFriendsResponse<T>
{
    public List<BcFriend<T>> friends;
}
