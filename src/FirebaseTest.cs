/*
 * Takes the database root reference at wake and keeps a serializable test record, which Save
 * writes as raw JSON under users, keyed by testUserId.
 */
using System;
using Firebase.Database;
using UnityEngine;

public class FirebaseTest : MonoBehaviour
{
    [Serializable]
    public class TestData
    {
        public int testInt;
        public bool testBool;
    }

    public TestData testData;

    public string testUserId;

    private DatabaseReference m_DatabaseReference;

    private void Awake()
    {
        m_DatabaseReference = FirebaseDatabase.DefaultInstance.RootReference;
        Debug.Log($"DatabaseReference: {m_DatabaseReference}");
    }

    private void Save()
    {
        var json = JsonUtility.ToJson(testData);
        // JsonUtility writes the public fields, giving {"testInt":…,"testBool":…}, and that JSON
        // replaces the node at users/testUserId.
        m_DatabaseReference.Child("users").Child(testUserId).SetRawJsonValueAsync(json);
    }

    private void Load()
    {
    }
}
