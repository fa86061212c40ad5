# phone
# accept
# decline
VAR exit = ""
VAR first_opponent = "boss"
boss: I can lend you money to fight the gangs.
boss: Deal?
* [Deal.]
    ~ exit = "accept"
    player: Deal.
    boss: Money is on the way.
* [No, thanks.]
    ~ exit = "decline"
    player: No, thanks.
    boss: Your call.
-> END
