/*
 * Holds a friend type and a crystal price, with friend type defaulting to 1.
 */
using System;

[Serializable]
public class BuildByFriendData {
    public int friend_type;
    
    public int cri_price;

    public BuildByFriendData() {
        friend_type = 1;
    }
}
