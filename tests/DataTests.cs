// The data layer: tables, a first user, the inventory rules.
using UnityEngine;
using Xunit;

namespace Bowling.Tests
{
    public class DataTests
    {
        [Fact]
        public void TablesLoadFromTheEncryptedFiles()
        {
            // LoadTables reads the table files through the decryption layer, and each getter looks
            // up a row by its id.
            var tables = TestGame.LoadTables();

            Assert.Equal(1, tables.GetStage(1).id);
            Assert.Equal(MultiType.EventDay, tables.GetMulti(100).multiType);
            Assert.Equal(1, tables.GetPin100(1).id);
            Assert.Equal(17, tables.GetRoulette(17).Id);
            Assert.Equal(1000f, tables.GetCommon(CommonId.CreateUserGold));
            // An id with no row gives null rather than throwing.
            Assert.Null(tables.GetStage(999));
            TestGame.NoExceptions();
        }

        [Fact]
        public void DecryptRefusesWhatAnotherKeyWrote()
        {
            string text = "[{\"Id\":1}]";
            // A round trip comes first, then two inputs that Encrypt did not write with this key:
            // the cipher with its last eight characters replaced, and the plain text; both give ""
            // instead of an exception.
            string cipher = UtilCryption.Encrypt(text);

            Assert.Equal(text, UtilCryption.Decrypt(cipher));
            Assert.Equal("", UtilCryption.Decrypt(cipher.Substring(0, cipher.Length - 8) + "AAAAAAA="));
            Assert.Equal("", UtilCryption.Decrypt(text));
        }

        [Fact]
        public void FirstUserHasStartGoldAndEquippedStarterItems()
        {
            TestGame.LoadTables();
            var user = new User();
            // The tables are loaded before CreateFirst; the start gold asserted below matches the
            // CreateUserGold row of 1000.
            user.CreateFirst();

            Assert.Equal(1000, user.info.Gold);
            Assert.Equal(5, user.stagePlay.playPoint);
            // Each of the four equipment types starts with a complete item of that type in its
            // slot.
            foreach (var type in new[] { ItemType.Ball, ItemType.Shoes, ItemType.Glove, ItemType.Lane })
            {
                var slot = user.inventory.GetSlot(type);
                Assert.True(user.inventory.IsExist(slot.ItemId), type + " starter is complete");
                Assert.Equal(type, slot.ItemTable.Type);
            }
            Assert.Equal(4, user.inventory.GetPower());
            Assert.Equal(4, user.inventory.GetSpin());
            // The order of the shop's boxes is checked, not only their ids.
            Assert.Equal(new[] { 2, 1, 3, 4 }, user.shop.Boxes.ConvertAll(x => x.Id));
            Assert.Equal(1, user.shop.GetGoldProducts()[0].id);
        }

        [Fact]
        public void AddItemCapsPiecesAndEquipNeedsACompleteItem()
        {
            TestGame.LoadTables();
            var user = new User();
            user.CreateFirst();

            // Four pieces do not make item 103 complete, so equipping it fails and the ball slot
            // keeps starter 101.
            user.inventory.AddItem(103, 4);
            Assert.False(user.inventory.EquipItem(103));
            Assert.Equal(101, user.inventory.GetSlot(ItemType.Ball).ItemId);

            // Adding 50 more pieces stops at 10, which makes the item complete; equipping it
            // raises spin from 4 to 6.
            user.inventory.AddItem(103, 50);
            Assert.Equal(10, user.inventory.GetItem(103).Piece);
            Assert.True(user.inventory.EquipItem(103));
            Assert.Equal(103, user.inventory.GetSlot(ItemType.Ball).ItemId);
            Assert.Equal(6, user.inventory.GetSpin());

            // An id that has no table row adds nothing.
            user.inventory.AddItem(999, 1);
            Assert.Null(user.inventory.GetItem(999));
        }
    }
}
