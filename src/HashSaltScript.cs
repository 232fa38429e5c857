using System;
using System.Security.Cryptography;
using UnityEngine;

public class HashSaltScript : MonoBehaviour
{
    public string HashSalt(string password)
    {
        //Create the salt value with a cryptographic PRNG:
        byte[] salt;
        new RNGCryptoServiceProvider().GetBytes(salt = new byte[16]);

        //Create the Rfc2898DeriveBytes and get the hash value:
        var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000);
        byte[] hash = pbkdf2.GetBytes(20);

        //Combine salt+hash
        byte[] hashBytes = new byte[36];
        Array.Copy(salt, 0, hashBytes, 0, 16);
        Array.Copy(hash, 0, hashBytes, 16, 20);

        //Turn combined salt+hash into string for db storage
        return Convert.ToBase64String(hashBytes);
    }

    //Used for login
    public bool VerifyPassword(string password, string savedHash)
    {
        //Get hashbytes from savedHash
        byte[] hashBytes = Convert.FromBase64String(savedHash);

        //Get salt
        byte[] salt = new byte[16];
        Array.Copy(hashBytes, 0, salt, 0, 16);
        //Compute hash on the password the user entered
        var pbkdf2 = new Rfc2898DeriveBytes(password, salt, 10000);
        byte[] hash = pbkdf2.GetBytes(20);

        //Compare the results
        for (int i = 0; i < 20; i++)
            if (hashBytes[i + 16] != hash[i])
                return false;
        return true;
    }
}
